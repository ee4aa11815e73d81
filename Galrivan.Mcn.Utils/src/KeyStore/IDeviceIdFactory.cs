namespace Galrivan.Mcn.Utils.KeyStore
{
    /// <summary>
    /// Builds device identifiers from their text form when a key store is loaded.
    /// </summary>
    public interface IDeviceIdFactory
    {
        /// <summary>
        /// Identifier from the text that <see cref="AbstractDeviceId.ToXmlString"/> gave
        /// </summary>
        AbstractDeviceId CreateDeviceId(string idString);
    }
}
