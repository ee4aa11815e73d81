/*
 * Reads a key transfer file in three steps. It checks the XML shape, verifies the sender's
 * signature over the Devices element, and then decrypts each key with the receiver's private key
 * into SktfKey objects. No key is decrypted until the signature matches, and a failure at any step
 * throws instead of returning partial data.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Galrivan.Mcn.Utils.Sktf
{
    /// <summary>
    /// Reads the XML form of a secure key transfer file:
    /// &lt;SKTFContent&gt;&lt;Devices&gt;&lt;Device Id="..." Type="Intelis300"&gt;&lt;Key Type="84"
    /// State="Valid"&gt;key encrypted (RSA PKCS#1 v1.5, base 64)&lt;/Key&gt;...&lt;/Device&gt;&lt;/Devices&gt;
    /// &lt;Signature&gt;RSA SHA-256 signature of the Devices element (base 64)&lt;/Signature&gt;&lt;/SKTFContent&gt;.
    /// </summary>
    public class SktfLoader : ISktfLoader
    {
        private SktfLoader()
        {
        }

        public static ISktfLoader Create()
        {
            return new SktfLoader();
        }

        /// <inheritdoc />
        public SktfData LoadSktf(string path, RSAParameters senderPublicKey, RSACryptoServiceProvider receiverKey)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            // Null when the root is not SKTFContent or has no Devices child; the check below turns
            // both cases into one format error.
            var devices = doc.DocumentElement == null || doc.DocumentElement.Name != "SKTFContent" ? null : doc.DocumentElement["Devices"];
            var signature = devices == null ? null : doc.DocumentElement["Signature"];
            if (signature == null)
            {
                throw new InvalidFileFormatException("Not a key transfer file: " + path);
            }

            using (var sender = new RSACryptoServiceProvider())
            {
                sender.ImportParameters(senderPublicKey);
                // The signed bytes are the UTF-8 encoding of the Devices element's OuterXml as
                // loaded, so any change to its elements, attributes or key texts fails the check.
                if (!sender.VerifyData(Encoding.UTF8.GetBytes(devices.OuterXml), "SHA256", Convert.FromBase64String(signature.InnerText)))
                {
                    throw new CryptographicException("Wrong signature of the key transfer file: " + path);
                }
            }

            // Every child element of Devices is read as a device, and every child element of a
            // device as a key, whatever their names. A missing attribute gives an empty string,
            // which makes Enum.Parse or int.Parse throw, and false in Decrypt selects PKCS#1 v1.5
            // padding.
            return new SktfData
            {
                Devices = devices.ChildNodes.OfType<XmlElement>().Select(device => new SktfDevice
                {
                    Id = device.GetAttribute("Id"),
                    Type = (SktfDeviceType)Enum.Parse(typeof(SktfDeviceType), device.GetAttribute("Type")),
                    Keys = device.ChildNodes.OfType<XmlElement>().Select(key => (ISktfKey)new SktfKey(
                        (KeyState)Enum.Parse(typeof(KeyState), key.GetAttribute("State")),
                        int.Parse(key.GetAttribute("Type")),
                        receiverKey.Decrypt(Convert.FromBase64String(key.InnerText), false))).ToList()
                }).ToList()
            };
        }

        private class SktfKey : ISktfKey
        {
            private readonly byte[] key;

            public SktfKey(KeyState state, int type, byte[] key)
            {
                State = state;
                Type = type;
                this.key = key;
            }

            public KeyState State { get; private set; }

            public int Type { get; private set; }

            public byte[] GetKey()
            {
                // Returns a copy on each call, so a caller that clears its copy leaves the stored
                // key intact for later calls.
                return (byte[])key.Clone();
            }
        }
    }
}
