using Galrivan.Mcn.Utils.ProductIdMapping;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Meters
{
    /// <summary>
    /// The bytes must be exactly the device memory image, including byte swapping and keys derived
    /// from ids stored reversed; no conversion is applied here.
    /// </summary>
    public interface IReadableDataObject
    {
        /// <summary>
        /// Sets the values of the readable object; typically after reading from BCD.
        /// </summary>
        /// <param name="bytes">Bytes loaded from BCD.</param>
        /// <remarks>This method should be used only when keys are read from a BCD, and not for unit test.
        /// The byte[] should be in correct internal format, including any byte swapping.
        /// That is, the byte[] must be exactly what will be stored in memory on the device,
        /// including any keys created from the Ids, which are stored reversed.</remarks>
        void SetValues(byte[] bytes);
    }
}
