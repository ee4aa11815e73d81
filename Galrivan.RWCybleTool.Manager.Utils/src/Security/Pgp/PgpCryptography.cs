using System;
using System.IO;
using System.Text;
using System.Xml;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Security.KeyStore;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Pgp
{
    /// <summary>
    /// Imports the keys of a PGP-encrypted CSV key file into the key store: each line gives a
    /// device's wireless M-Bus address and its data block authentication key.
    /// </summary>
    public class PgpCryptography : IPgpCryptography
    {
        private readonly IKeyStoreManager store;

        internal PgpCryptography(IKeyStoreManager store)
        {
            this.store = store;
        }

        /// <summary>
        /// A PGP key file is not XML.
        /// </summary>
        public bool IsCorrectFile(XmlDocument doc)
        {
            return false;
        }

        public bool IsEmptyFile(XmlDocument doc)
        {
            return false;
        }

        public bool KeyExist(ICyble miu)
        {
            try
            {
                return store.GetSignatureKey(DeviceIdFactory.CreateProductId(miu)) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decrypts the file with the secret key ring pgpFile and its passphrase; a signature, if
        /// any, is not checked.
        /// </summary>
        public bool LoadKeys(Action<string> log, string path, string certificate, string pgpFile)
        {
            return LoadKeys(log, log, path, certificate, pgpFile, null);
        }

        /// <summary>
        /// Decrypts the file with the secret key ring and its passphrase, checks its signature with
        /// the public key ring when one is given, and stores the keys; errors go to logError and
        /// give false.
        /// </summary>
        public bool LoadKeys(Action<string> log, Action<string> logError, string path, string passPhrase, string secretKeyFile, string publicKeyFile)
        {
            using (MemoryStream data = PgpHelper.DecryptData(path, secretKeyFile, passPhrase, publicKeyFile, logError))
            {
                if (data == null)
                {
                    return false;
                }

                string[] lines = Encoding.UTF8.GetString(data.ToArray()).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                foreach (var key in CsvExtractKeys.ExtractKeys(lines))
                {
                    store.AddDeviceKey(key.Key, KeyType.SignatureKeyType, key.Value);
                    log(key.Key.ToString());
                }
            }

            return store.SaveKeyStore();
        }
    }
}
