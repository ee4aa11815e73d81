namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using System.Globalization;
    using Galrivan.RWCybleTool.Utils.Exceptions;
    using Galrivan.RWCybleTool.Utils.Resources;

    /// <summary>
    /// Class converter Bool2String
    /// </summary>
    public class BoolToString
    {
        /// <summary>
        /// Method use for converting boolean value in string
        /// </summary>
        /// <param name="value">boolean value</param>
        /// <returns>True/False</returns>
        public static string Convert(bool value)
        {
            // Uses the localized resource texts, which the string overload also accepts.
            return !value ? ResxStrings.False : ResxStrings.True;
        }

        /// <summary>
        /// Method use for converting value in string
        /// </summary>
        /// <param name="value">boolean nullable</param>
        /// <returns>true/false if null return false</returns>
        public static string Convert(bool? value)
        {
            // Null is treated as false.
            return Convert(value.HasValue && value.Value);
        }

        /// <summary>
        /// Method use for converting string in boolean
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>boolean value</returns>
        public static bool Convert(string value)
        {
            bool retVal = false;

            // Blank or whitespace-only input gives false without an error.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
            {
                retVal = false;
            }
            else if (string.Compare(value, ResxStrings.True, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                retVal = true;
            }
            else if (string.Compare(value, ResxStrings.False, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                retVal = false;
            }
            else if (string.Compare(value, true.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                retVal = true;
            }
            else if (string.Compare(value, false.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                retVal = false;
            }
            else
            {
                Error(value);
            }

            return retVal;
        }

        /// <summary>
        /// Method use for converting string in boolean
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>boolean value</returns>
        public static bool IsBoolean(string value)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
            {
                return false;
            }

            bool ret = false;
            // Trims before comparing, so it may accept a string that Convert(string) rejects.
            string val = value.Trim();
            if (string.Compare(val, ResxStrings.True, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                ret = true;
            }
            else if (string.Compare(val, ResxStrings.False, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                ret = true;
            }
            else if (string.Compare(val, true.ToString(), StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                ret = true;
            }
            else if (string.Compare(val, false.ToString(), StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Raise Error
        /// </summary>
        /// <param name="value">string value</param>
        private static void Error(string value)
        {
            string msg = string.Format(CultureInfo.InvariantCulture, "BoolToString conversion error [{0}] ", value);
            Logger.Instance.Log(Logger.Module.Frame, Logger.Level.Error, msg);
            // Logs before throwing, so every rejected value is recorded even if the caller catches
            // the exception.
            throw new UtilException(msg, UtilException.ErrorCode.TransformerError);
        }
    }
}
