/*
 * An MBus request as one CI field byte plus its data bytes.
 */
namespace Galrivan.RWCybleTool.Utils.Frames.FrameBuilders
{
    public interface IMBusRequest
    {
        byte CIField { get; }
        byte[] Data { get; }
    }
}
