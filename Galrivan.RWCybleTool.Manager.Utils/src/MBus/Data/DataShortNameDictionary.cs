using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.Manager.Utils.MBus.Data
{
    /// <summary>
    /// Short names of the data ids, the tags of the XML dumps: the name of the id itself.
    /// </summary>
    internal class DataShortNameDictionary : IMBusDataNameDictionary
    {
        private static readonly DataShortNameDictionary instance = new DataShortNameDictionary();

        public static DataShortNameDictionary GetInstance()
        {
            return instance;
        }

        public string Name(MBusDataId id)
        {
            return id.ToString();
        }
    }
}
