/*
 * Returns the message text for a given ErrorLevel category.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    public interface IErrorManager
    {
        String Message(ErrorLevel level);
    }
}
