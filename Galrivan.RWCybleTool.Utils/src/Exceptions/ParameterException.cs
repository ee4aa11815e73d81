/*
 * Exception naming the parameter that failed and an ErrorCode saying why. Four constructors cover
 * the cases with or without an explicit code and with or without an inner exception.
 */
using System;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    /// <summary>
    ///     Exception linked to a given Parameter being badly set up.
    /// </summary>
    public class ParameterException : Exception
    {
        public enum ErrorCode
        {
            Unknown = 0,
            BadFormatedParameter,
            MissingParameter,
            TransformerError,
            /// <summary>
            /// Alias with the same underlying value as MissingParameter, so the two compare equal.
            /// </summary>
            Missing = MissingParameter
        }

        public String Name { get; private set; }

        public ErrorCode Error { get; private set; }

        public ParameterException(String msg, String name)
            : base(msg)
        {
            this.Name = name;
            // Constructors without an explicit code record Unknown.
            this.Error = ErrorCode.Unknown;
        }

        public ParameterException(String msg, String name, ErrorCode code)
            : base(msg)
        {
            this.Name = name;
            this.Error = code;
        }

        public ParameterException(String msg, String name, Exception ex)
            : base(msg, ex)
        {
            this.Name = name;
            this.Error = ErrorCode.Unknown;
        }

        public ParameterException(String msg, String name, ErrorCode code, Exception ex)
            : base(msg, ex)
        {
            this.Name = name;
            this.Error = code;
        }
    }
}
