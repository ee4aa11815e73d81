/*
 * Error categories numbered 0 to 7; the lowercase unknown is the last value, not the default.
 */
namespace Galrivan.RWCybleTool.Utils.Exceptions
{
    public enum ErrorLevel : int
    {
        Communication,
        Frame,
        Request,
        Configuration,
        Internal,
        NoKey,
        Error,
        unknown
    }
}
