/*
 * I/O exception carrying an ErrorCode; CybleData.Update throws it with DataError when ids differ.
 * Deriving from IOException lets existing IOException handlers catch it.
 */
using System;
using System.IO;

namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    public class UtilException : IOException
    {
        public enum ErrorCode
        {
            BadFormatedParameter = 0,
            ClosedCommunication,
            CommunicationError,
            FrameError,
            TransformerError,
            DataError,
        }

        public ErrorCode Error { get; private set; }

        public UtilException(String msg, ErrorCode code)
            : base(msg)
        {
            this.Error = code;
        }
    }
}
