/*
 * Data parameter that also exposes a read-only PulseX10Activated flag.
 */
namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IVolumeParameter : IDataParameter
    {
        bool PulseX10Activated { get; }
    }
}
