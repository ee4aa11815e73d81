namespace Galrivan.RWCybleTool.Utils.Frames
{
    /// <summary>
    /// Configuration frame: its header gives the device type of the module.
    /// </summary>
    public interface IFrameConfigBase : IFrameBase
    {
        /// <summary>
        /// Device type read in the header
        /// </summary>
        byte Device { get; }
    }
}
