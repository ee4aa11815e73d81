/*
 * Extends IConverter with an int-keyed list of MBus version labels.
 */
using System.Collections.Generic;

namespace Galrivan.RWCybleTool.Utils.Converters
{
    public interface IMBusDefaultFrameVersionConverter : IConverter
    {
        Dictionary<int, string> MBusVersionList();
    }
}
