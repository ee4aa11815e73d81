/*
 * Extension methods let an ICyble's data store be addressed by MBusDataId, casting each id to its
 * int key; SetData picks update or add by whether the entry exists, and GetFrameCounter builds on
 * it.
 */
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.Manager.Utils.MBus.Cyble
{
    public static class CybleExtension
    {
        public static bool DataAdd(this ICyble miu, MBusDataId id, object value)
        {
            // The new entry is named after the enum member's text, and true is returned whatever
            // the store does.
            miu.DataAdd((int) id, value, id.ToString());
            return true;
        }

        public static bool DataUpdate(this ICyble miu, MBusDataId id, object value)
        {
            miu.DataUpdate((int) id, value);
            return true;
        }

        public static CybleData GetData(this ICyble miu, MBusDataId id)
        {
            return miu.GetData((int) id);
        }

        public static object GetDataValue(this ICyble miu, MBusDataId id)
        {
            return miu.GetDataValue((int)id);
        }

        public static bool SetData(this ICyble miu, IData elem)
        {
            return SetData(miu, (MBusDataId) elem.Id, elem.Value);
        }

        public static bool SetData(this ICyble miu, MBusDataId id, object value)
        {
            // An existing entry is updated and the store's own result returned; otherwise the
            // wrapper above adds it.
            if (miu.GetData((int) id) != null)
            {
                return miu.DataUpdate((int)id, value);
            }

            return DataAdd(miu, id, value);
        }

        public static int GetFrameCounter (this ICyble miu)
        {
            // Read, increment, then store back, so a stored 5 yields 6, both saved and returned.
            var frameCounter = Galrivan.RWCybleTool.Utils.Utils.AsInt(GetDataValue(miu, MBusDataId.FrameCounter));
            frameCounter++;
            SetData(miu, MBusDataId.FrameCounter, frameCounter);

            return frameCounter;
        }
    }
}
