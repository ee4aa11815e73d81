using System;
using System.Linq;
using System.Xml.Linq;

namespace Galrivan.Mcn.Utils.KeyStore
{
    /// <summary>
    /// Keeps a key store in an XML file: one Device element by device, its identifier in the Id
    /// attribute, one Key element by key with its Type and the key in base 64.
    /// </summary>
    public class KeyStorePersister : IKeyStorePersister
    {
        private KeyStorePersister()
        {
        }

        /// <summary>
        /// The persister
        /// </summary>
        public static IKeyStorePersister Create()
        {
            return new KeyStorePersister();
        }

        /// <inheritdoc />
        public void Save(IKeyStore keyStore, string filePath)
        {
            var root = new XElement("KeyStore");
            foreach (KeyStore.Device device in keyStore.GetAllDevices())
            {
                root.Add(new XElement("Device",
                    new XAttribute("Id", device.DeviceId.ToXmlString()),
                    device.Keys.Select(key => new XElement("Key",
                        new XAttribute("Type", key.Key),
                        Convert.ToBase64String(key.Value)))));
            }

            new XDocument(root).Save(filePath);
        }

        /// <inheritdoc />
        public IKeyStore Load(string filePath, IDeviceIdFactory deviceIdFactory)
        {
            var keyStore = KeyStore.Create();
            foreach (var device in XDocument.Load(filePath).Root.Elements("Device"))
            {
                var deviceId = deviceIdFactory.CreateDeviceId((string)device.Attribute("Id"));
                foreach (var key in device.Elements("Key"))
                {
                    keyStore.AddDeviceKey(deviceId, (int)key.Attribute("Type"), Convert.FromBase64String(key.Value));
                }
            }

            return keyStore;
        }
    }
}
