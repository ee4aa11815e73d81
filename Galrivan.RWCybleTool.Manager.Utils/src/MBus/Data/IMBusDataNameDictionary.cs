using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.Manager.Utils.MBus.Data
{
   /// <summary>
    /// Interface for the name dictionary of VIF.
    /// </summary>
    internal interface IMBusDataNameDictionary
    {
        /// <summary>
        /// Gets the name of an data id from it id.
        /// </summary>
        /// <param name="id">Data Id.</param>
        /// <returns>Name of the specified data id.</returns>
        string Name(MBusDataId id);
    }
}
