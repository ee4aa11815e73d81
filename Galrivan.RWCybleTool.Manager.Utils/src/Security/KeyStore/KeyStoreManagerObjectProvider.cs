/*
 * Supplies the key store manager's dependencies: the key store file path, persister and SKTF
 * loader, plus RSA parameters read from a UPK file and an RSA provider looked up by certificate
 * name through the helpers.
 */
using Galrivan.Mcn.Utils.KeyStore;
using Galrivan.Mcn.Utils.Sktf;

using System.IO;
using RWCytoolConfiguration = Galrivan.RWCybleTool.Utils.Configuration;

using System.Security.Cryptography;
using Galrivan.Mcn.Utils.Sktf.Helpers;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore
{
    internal class KeyStoreManagerObjectProvider : IKeyStoreManagerObjectProvider
    {
        /// <summary>
        /// Fixed file name; only the directory part comes from configuration.
        /// </summary>
        private const string KeyStoreFileName = "keyStore.dat";

        public string GetKeyStoreFilePath()
        {
            return Path.Combine(RWCytoolConfiguration.StorageDirectory(), KeyStoreFileName);
        }

        public IKeyStorePersister GetKeyStorePersister()
        {
            return Mcn.Utils.KeyStore.KeyStorePersister.Create();
        }

        public ISktfLoader GetSktfLoader()
        {
            return SktfLoader.Create();
        }

        public RSAParameters GetRsaParametersFromUpk(string upkFilePath)
        {
            return new RsaParametersHelper().GetRsaParametersFromUpk(upkFilePath);
        }

        public RSACryptoServiceProvider GetCryptoServiceProviderFromCertificateName(string utilityCertificateName)
        {
           return new CertificateHelper().GetCryptoProviderFromStore(utilityCertificateName);
        }
    }
}
