namespace Galrivan.Mcn.Utils.KeyStore
{
    /// <summary>
    /// Writes a key store to a file and reads it back.
    /// </summary>
    public interface IKeyStorePersister
    {
        /// <summary>
        /// Writes the store to the file, replacing it.
        /// </summary>
        void Save(IKeyStore keyStore, string filePath);

        /// <summary>
        /// Reads the store from the file; the factory rebuilds the device identifiers.
        /// </summary>
        IKeyStore Load(string filePath, IDeviceIdFactory deviceIdFactory);
    }
}
