/*
 * Parameterless exception with no message or data; code that catches it can recognize it only by
 * its type.
 */
namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    using System;

    public class NotToLogException : Exception
    {
        public NotToLogException()
        {
        }
    }
}
