namespace Galrivan.Mcn.Utils.KeyStore
{
    /// <summary>
    /// Identifier of a device in a key store. The store compares identifiers with Equals and
    /// writes them to its file with ToXmlString; an <see cref="IDeviceIdFactory"/> reads them back.
    /// </summary>
    public abstract class AbstractDeviceId
    {
        /// <summary>
        /// Whether both identify the same device
        /// </summary>
        public abstract bool Equals(AbstractDeviceId other);

        /// <summary>
        /// Text form of the identifier as the key store file holds it
        /// </summary>
        public abstract string ToXmlString();
    }
}
