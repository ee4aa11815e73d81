using Galrivan.MBusDriver.API.DataObject.Header;

namespace Galrivan.MBusDriver.API.Customization
{
    /// <summary>
    /// Gives the driver the key of an encrypted frame from the frame's header.
    /// </summary>
    public interface IEncryptionKeyProvider
    {
        /// <summary>
        /// Key of the device that sent the header
        /// </summary>
        byte[] GetEncryptionKey(HeaderBlock header);
    }
}
