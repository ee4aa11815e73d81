using System;

namespace Galrivan.Mcn.Utils.Sktf
{
    /// <summary>
    /// A key file that is not of the expected format.
    /// </summary>
    public class InvalidFileFormatException : Exception
    {
        public InvalidFileFormatException(string message)
            : base(message)
        {
        }
    }
}
