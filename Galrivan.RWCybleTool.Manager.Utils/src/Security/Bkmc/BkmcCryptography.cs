/*
 * Imports per-device keys from an XML export. The public DecryptFile takes the RSA private key of
 * a certificate, loaded from a file or found by name in the current user's personal store. It then
 * reads the SN text and decrypts the base64 Value under Key of each Device element, adds each pair
 * to the key store and saves the store. Decrypt depends on the cryptor field, which DecryptFile or
 * Initialize must set first.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Bkmc
{
    public class BkmcCryptography : IBkmcCryptography, ICryptography
    {
        /// <summary>
        /// Lowest accepted device id, compared ordinally, so "0000ABCD" passes while an id starting
        /// with a space, which sorts before '0', is skipped.
        /// </summary>
        private const string MIN_CYBLE_ID = "00000000";

        private RSACryptoServiceProvider cryptor;
        private IKeyStoreManager store;

        internal BkmcCryptography(IKeyStoreManager store)
        {
            cryptor = null;
            this.store = store;
        }

        public bool IsCorrectFile(XmlDocument doc)
        {
            if (doc == default(XmlDocument) || doc.DocumentElement == default(XmlElement)) { return false; }

            return Equals("ExportOutBkmc", doc.DocumentElement.LocalName);
        }

        public bool IsEmptyFile(XmlDocument doc)
        {
            if (doc == default(XmlDocument) || doc.DocumentElement == default(XmlElement)) { return false; }

            XmlNodeList bkcmNodes = doc.GetElementsByTagName("ExportOutBkmc");
            // Empty means there is not exactly one ExportOutBkmc element, or that element has no
            // child nodes; a null document or root gives false.
            return bkcmNodes == default(XmlNodeList) || bkcmNodes.Count != 1 || bkcmNodes.Item(0).ChildNodes.Count <= 0;
        }

        public bool KeyExist(ICyble miu)
        {
            return miu == default(ICyble) ? false : KeyExist(miu.Id);
        }

        public bool KeyExist(string miuId)
        {
            // A missing store or an empty id gives false without a lookup; otherwise a key counts
            // as present when GetBkmcKey returns non-null.
            return store == default(IKeyStoreManager) || string.IsNullOrEmpty(miuId) ? false : store.GetBkmcKey(miuId) != default(byte[]);
        }

        public void DecryptFile(string path, string certificate, Action<string> log, bool loadFromFile, string certPass)
        {
            if (string.IsNullOrWhiteSpace(certificate))
            {
                throw new ArgumentNullException("certificate");
            }

            // With loadFromFile the certificate argument is a file path opened with certPass;
            // otherwise it is compared with each certificate's friendly name, or its subject when
            // the name is empty, and the first match is used.
            if (loadFromFile)
            {
                X509Certificate2 certFromFile = new X509Certificate2(certificate, certPass, X509KeyStorageFlags.UserKeySet);
                DecryptFile(path, certFromFile, log);
                return;
            }

            X509Store certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            try
            {
                certStore.Open(OpenFlags.ReadOnly);
                X509Certificate2 cert = certStore.Certificates.Cast<X509Certificate2>()
                                                 .FirstOrDefault(cert0 => Find(cert0, certificate));
                DecryptFile(path, cert, log);
            }
            finally
            {
                // Closing in finally releases the store even when decryption throws.
                certStore.Close();
            }
        }

        private void DecryptFile(string path, X509Certificate2 certif, Action<string> log)
        {
            cryptor = certif.PrivateKey as RSACryptoServiceProvider;
            DecryptFile(path, log);
            // Devices only add keys in memory, so this one save writes the whole file's keys
            // together.
            store.SaveKeyStore();
        }

        private bool Find(X509Certificate2 cert, string certificate)
        {
            return certificate == (string.IsNullOrEmpty(cert.FriendlyName) ? cert.Subject : cert.FriendlyName);
        }

        internal void Initialize(X509Certificate2 cert)
        {
            cryptor = cert.PrivateKey as RSACryptoServiceProvider;
        }

        internal byte[] Decrypt(XmlElement elem)
        {
            byte[] encryptKey = Convert.FromBase64String(elem.InnerText);
            // false selects PKCS#1 v1.5 padding rather than OAEP.
            return cryptor.Decrypt(encryptKey, false);
        }

        private void DecryptKeyNode(XmlNode elem, ref byte[] key)
        {
            foreach (XmlNode childNode in elem.ChildNodes)
            {
                // If a Key holds several Value children, the last one decrypted wins.
                if (childNode.Name.Equals("Value"))
                {
                    key = Decrypt(childNode as XmlElement);
                }
            }
        }

        private void DecryptNode(XmlNode elem, ref string miu, ref byte[] key)
        {
            if (elem.Name.Equals("SN"))
            {
                miu = elem.InnerText;
            }
            else if (elem.Name.Equals("Key"))
            {
                DecryptKeyNode(elem, ref key);
            }
        }

        private void DecryptDevice(XmlNode device, Action<string> log, IKeyStoreManager store)
        {
            string deviceCyble = string.Empty;
            byte[] key = default(byte[]);
            foreach (XmlNode node in device.ChildNodes)
            {
                // SN and Key may appear in either order; both are collected before the device is
                // judged.
                DecryptNode(node, ref deviceCyble, ref key);
            }

            // A device is stored only with a non-empty serial number, a decrypted key and an id
            // not ordinally below MIN_CYBLE_ID; otherwise it is skipped without a log line.
            if (!string.IsNullOrEmpty(deviceCyble) && key != default(byte[]) &&
                0 <= string.CompareOrdinal(deviceCyble, MIN_CYBLE_ID))
            {
                log(string.Format("{0} - {1}", ResxStrings.KeyViewRead, deviceCyble));
                store.AddBkmcKey(deviceCyble, key);
            }
        }

        private void DecryptFile(string path, Action<string> log)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlNode node in doc.GetElementsByTagName("Device"))
            {
                DecryptDevice(node, log, store);
            }
        }
    }
}
