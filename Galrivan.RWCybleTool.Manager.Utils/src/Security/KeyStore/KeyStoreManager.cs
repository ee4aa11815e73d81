/*
 * Wraps an IKeyStore that holds keys per device id and numeric key type. The public constructor
 * gets the file path and persister from the object provider, then loads the store from that file
 * or creates and saves a new one. The internal constructor takes a ready store and has neither a
 * file nor a provider. Lookups by product id, DeviceId or plain string all reach GetKeyForDevice,
 * and SaveKeyStore writes the in-memory store back to the same path.
 */
using System;
using System.Collections.Generic;
using Galrivan.Mcn.Utils.KeyStore;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Utils.Security.Meters;
using System.IO;
using Galrivan.MBusDriver.API;
using Galrivan.MBusDriver.API.Customization;
using Galrivan.MBusDriver.API.DataObject;
using Galrivan.MBusDriver.API.DataObject.Header;
using DeviceId = Galrivan.RWCybleTool.Manager.Utils.Security.Meters.DeviceId;
using Galrivan.Mcn.Utils.Sktf;
using Galrivan.Mcn.Utils.Sktf.Helpers;
using IDevice = Galrivan.Mcn.Utils.KeyStore.IDevice;
using System.Security.Cryptography;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore
{
    internal class KeyStoreManager : IKeyStoreManager, IKeyProvider, IEncryptionKeyProvider
    {
        private readonly string keyStoreFilePath;

        private readonly IKeyStoreManagerObjectProvider objectProvider;

        private IKeyStore keyStore;

        public KeyStoreManager(IKeyStoreManagerObjectProvider objectProvider)
        {
            if (objectProvider == null)
            {
                throw new ArgumentNullException("objectProvider");
            }

            this.objectProvider = objectProvider;
            keyStoreFilePath = this.objectProvider.GetKeyStoreFilePath();

            // Loading runs inside the constructor, so a failure reading an existing file surfaces
            // as an ApplicationException from new.
            LoadKeyStoreOrCreate();
        }

        internal KeyStoreManager(IKeyStore keyStore)
        {
            if (keyStore == default(IKeyStore))
            {
                throw new ArgumentNullException("keyStore");
            }

            objectProvider = default(IKeyStoreManagerObjectProvider);
            // A null provider and empty path mark this instance as in-memory only; SaveKeyStore
            // returns false for it.
            keyStoreFilePath = "";

            this.keyStore = keyStore;
        }

        private void LoadKeyStoreOrCreate()
        {
            // A missing file yields a new store that is saved right away, so the file exists after
            // the first run.
            if (!File.Exists(keyStoreFilePath))
            {
                CreateKeyStoreIfNotExist();
                objectProvider.GetKeyStorePersister().Save(keyStore, keyStoreFilePath);
                return;
            }

            var persister = objectProvider.GetKeyStorePersister();
            try
            {
                keyStore = persister.Load(keyStoreFilePath, new DeviceIdFactory());
                // A persister returning null instead of throwing gets a fresh store, which is
                // written only when SaveKeyStore is called.
                if (keyStore == null)
                {
                    CreateKeyStoreIfNotExist();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("An error occured while loading the key store file", e);
            }
        }


        public IEnumerable<string> GetAllDeviceID()
        {
            var listDevices = keyStore.GetAllDevices();

            List<string> listStringDeviceId = new List<string>();
            foreach (var device in listDevices)
            {
                // A new list is built, so callers can change it without touching the store.
                listStringDeviceId.Add(device.DeviceId.ToString());
            }

            return listStringDeviceId;
        }

        public byte[] GetEncryptionKey(IProductId nodeAddress)
        {
            return GetKey(nodeAddress, KeyType.EncryptionKeyType);
        }

        public byte[] GetDecryptionKey(IProductId nodeAddress)
        {
            return GetKey(nodeAddress, KeyType.DecryptionKeyType);
        }

        public byte[] GetSignatureKey(IProductId nodeAddress)
        {
            return GetKey(nodeAddress, KeyType.SignatureKeyType);
        }

        public byte[] GetKey(IProductId nodeAddress, Galrivan.RWCybleTool.Utils.Security.KeyStore.KeyType keyType)
        {
            // The product id is wrapped in the local DeviceId so that all typed lookups share the
            // overload below.
            return GetKey(new DeviceId(nodeAddress), keyType);
        }


        public byte[] GetKey(AbstractDeviceId miu, RWCybleTool.Utils.Security.KeyStore.KeyType keyType)
        {
            if (keyStore == default(IKeyStore))
            {
                Logger.Instance.Warn("no KeyStore");
                throw new KeyNotFoundException("no KeyStore");
            }

            // The store is keyed by the enum's integer value; a null result becomes
            // KeyNotFoundException, so this method never returns null.
            byte[] key = keyStore.GetKeyForDevice(miu, (int)keyType);
            if (key == null)
            {
                string errorMessage = string.Format("Key type:{1} not found for product ID: {0}", miu, keyType);
                Logger.Instance.Warn(errorMessage);
                throw new KeyNotFoundException(errorMessage);
            }
            return key;
        }

        public void CreateKeyStoreIfNotExist()
        {
            // Does nothing when a store is already held, so loaded keys are never replaced.
            if (keyStore != default(IKeyStore)) { return; }

            keyStore = Mcn.Utils.KeyStore.KeyStore.Create();
        }

        public bool SaveKeyStore()
        {
            // An instance built from a ready store has no provider or path, so nothing is written
            // and false is returned.
            if (objectProvider == default(IKeyStoreManagerObjectProvider) && keyStore != default(IKeyStore))
            {
                return false;
            }

            string saveDir = System.IO.Path.GetDirectoryName(keyStoreFilePath);
            // The target directory is created when missing; a path without a directory part skips
            // this step.
            if (!string.IsNullOrWhiteSpace(saveDir) && !System.IO.Directory.Exists(saveDir))
            {
                System.IO.Directory.CreateDirectory(saveDir);
            }

            IKeyStorePersister keyStorePersister = objectProvider.GetKeyStorePersister();

            try
            {
                keyStorePersister.Save(keyStore, keyStoreFilePath);
            }
            catch (NotSupportedException e)
            {
                Logger.Instance.Warn("Unable to save key store file: {0} ({1})", e.Message, e.GetType());
                return false;
            }

            return true;
        }

        public void LogLoadFileException(string filePath, Exception ex)
        {
            Logger.Instance.Warn("Unable to load file {0}: {1} ({2})", filePath, ex.Message, ex.GetType());

            Exception inner = ex.InnerException;

            // Follows the whole InnerException chain, logging each level indented under the outer
            // message.
            while (inner != default(Exception))
            {
                Logger.Instance.Warn("    {0} ({1})", inner.Message, inner.GetType());
                inner = inner.InnerException;
            }
        }

        public void AddDeviceKey(DeviceId deviceId, RWCybleTool.Utils.Security.KeyStore.KeyType type, byte[] keyBytes)
        {
            keyStore.AddDeviceKey(deviceId, (int)type, keyBytes);
        }

        public byte[] GetBkmcKey(string miu)
        {
            try
            {
                // Bkmc keys live as the encryption key type under a SimpleIdentifier built from
                // the id string; any exception during lookup, a missing key included, becomes
                // null, which KeyExist reads as absent.
                return keyStore.GetKeyForDevice(new SimpleIdentifier(miu), (int)RWCybleTool.Utils.Security.KeyStore.KeyType.EncryptionKeyType);
            }
            catch
            {
                return default(byte[]);
            }
        }

        public void AddBkmcKey(string miu, byte[] key)
        {
            // Uses the same identifier and key type that GetBkmcKey reads.
            keyStore.AddDeviceKey(new SimpleIdentifier(miu), (int)RWCybleTool.Utils.Security.KeyStore.KeyType.EncryptionKeyType, key);
        }

        public byte[] GetEncryptionKey(HeaderBlock header)
        {
            throw new NotImplementedException("KeyStoreManager.GetEncryptionKey");
        }
    }
}
