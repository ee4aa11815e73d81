/*
 * I/O exception for communication failures that carries an ErrorCode, so callers can branch on the
 * kind of failure while still catching it as IOException.
 */
using System.IO;

namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    public class ComException : IOException
    {
        public enum ErrorCode
        {
            ChannelIsClosed = 0,
            ReceivedBufferFull,
            NoSlaveLeftInTable,
            NoMailBoxAvailable,
            NoAnswer,
            DataError
        }
        public ErrorCode Error { get; private set; }

        public ComException(string msg, ErrorCode code) : base(msg) { Error = code; }
    }
}
