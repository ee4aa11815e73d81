/*
 * Identifies views; Frames is an alias with the same value as FramesSetUp, 3.
 */
namespace Galrivan.RWCybleTool.Utils.Product.Display
{
    public enum ViewEnum
    {
        Info,
        Data,
        Configuration,
        FramesSetUp,
        DisplaySetUp,
        Advanced,
        Frames = FramesSetUp
    }
}
