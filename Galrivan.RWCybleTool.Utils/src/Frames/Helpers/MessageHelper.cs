/*
 * Declares a helper class with only an empty parameterless constructor.
 */
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Frames.Helpers
{
    public class MessageHelper
    {
        public MessageHelper()
        {
        }
    }
}
