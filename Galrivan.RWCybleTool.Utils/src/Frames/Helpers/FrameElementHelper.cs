/*
 * Copies a frame element's id, names, value text, raw bytes and length into a new data parameter.
 */
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.Utils.Frames.Helpers
{
    public static class FrameElementHelper
    {
        static public IDataParameter ToDataParameter(IFrameElementValue elem)
        {
            return DataParameter.Create(elem.Id, elem.Name, elem.ShortName, elem.ValueToString(), elem.RawData, elem.Length);            
        }
    }
}
