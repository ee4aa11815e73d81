/*
 * Parameterless exception with no message or data of its own; catchers tell it apart only by its
 * type.
 */
namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    using System;

    public class MissingKeyForEncryptedMbusException : Exception
    {
        public MissingKeyForEncryptedMbusException()
        {
        }
    }
}
