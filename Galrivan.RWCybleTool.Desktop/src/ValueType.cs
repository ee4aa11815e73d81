using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.Desktop
{
    /// <summary>
    /// Values of a meter that the views look up by their data id.
    /// </summary>
    internal enum ValueType
    {
        /// <summary>
        /// Whether the meter's answers are encrypted.
        /// </summary>
        IsEncrypted = (int)MBusDataId.Encrypted
    }
}
