using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.Mcn.Utils.KeyStore;
using Galrivan.Mcn.Utils.Sktf;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;
using Galrivan.RWCybleTool.Utils.Security.KeyStore;
using Galrivan.MBusDriver.API.Customization;
using System.Security.Cryptography;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore
{
    /// <summary>
    /// Key store that both provides and stores keys; SaveKeyStore reports whether persisting
    /// succeeded.
    /// </summary>
    public interface IKeyStoreManager : IKeyProvider, IEncryptionKeyProvider
    {
        bool SaveKeyStore();
        void CreateKeyStoreIfNotExist();
        void LogLoadFileException(string filePath, Exception ex);
        IEnumerable<string> GetAllDeviceID();

        /// <summary>
        /// Add a device key to the KeyStore
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="type">The type of the key</param>
        /// <param name="keyBytes">The value of the key.</param>
        void AddDeviceKey(DeviceId deviceId, KeyType type, byte[] keyBytes);

        /// <summary>
        /// Gets a Bkmc key
        /// </summary>
        /// <param name="id">The ID of the wanted key</param>
        /// <returns>The key as an array of bytes</returns>
        byte[] GetBkmcKey(string id);

        /// <summary>
        /// Add a Bkmc key to the KeyStore
        /// </summary>
        /// <param name="miu">The MIUId</param>
        /// <param name="key">The value of the key</param>
        void AddBkmcKey(string miu, byte[] key);
    }

    /// <summary>
    /// Supplies the file path, persister, loader and RSA material the key store manager needs.
    /// </summary>
    public interface IKeyStoreManagerObjectProvider
    {
        string GetKeyStoreFilePath();

        /// <summary>
        /// Gets <see cref="IKeyStorePersister"/> implementation.
        /// </summary>
        /// <returns>An implementation of <see cref="IKeyStorePersister"/>.</returns>
        IKeyStorePersister GetKeyStorePersister();

        /// <summary>
        /// Gets <see cref="ISktfLoader"/> implementation.
        /// </summary>
        /// <returns>An implementation of <see cref="ISktfLoader"/>.</returns>
        ISktfLoader GetSktfLoader();

        /// <summary>
        /// Return the RSA private key from a .upk file
        /// </summary>
        /// <returns>The RSA private key</returns>
        RSAParameters GetRsaParametersFromUpk(string upkFilePath);

        /// <summary>
        /// Returns the RSA private key from the certificate name and the stored private key encrypted with the certificate.
        /// </summary>
        /// <param name="utilityCertificateName">The certificate name in the Windows CertStore.</param>
        /// <returns>The RSA private key.</returns>
        RSACryptoServiceProvider GetCryptoServiceProviderFromCertificateName(string utilityCertificateName);
    }
}
