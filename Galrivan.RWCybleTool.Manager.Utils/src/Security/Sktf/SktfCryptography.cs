/*
 * Imports device keys from an SKTF file and answers whether keys exist. ImportKeysFromSktf loads
 * the SKTF with RSA parameters from a UPK file and a named certificate's provider, keeps only
 * devices whose type is in Constants.SktfDeviceTypes, and optionally rewrites GUID device ids to
 * product-id strings from a mapping file. It then logs each id, adds the valid keys of the kept
 * devices to the key store manager and saves it. The Is* methods classify an XML document by its
 * root element name.
 */
using System;
using System.Xml;
using Galrivan.MBusDriver.API;
using Galrivan.RWCybleTool.Manager.Utils.Security.Helper;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Resources;
using Galrivan.RWCybleTool.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Utils.Security.Meters;
using KeyState = Galrivan.Mcn.Utils.Sktf.KeyState;
using Galrivan.Mcn.Utils.Sktf;
using Galrivan.Mcn.Utils.Sktf.Helpers;
using System.Linq;
using Galrivan.Mcn.Utils.ProductIdMapping;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;
using System.Collections.Generic;
using static System.String;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Sktf
{
    public class SktfCryptography : ISktfCryptography, ICryptography
    {
        private readonly IKeyStoreManager keysStoreMng;

        internal SktfCryptography(IKeyStoreManager mngStore)
        {
            keysStoreMng = mngStore;

            MBusDriverManager.SetBcdInvalidValue(0xfe);
        }

        public bool IsCorrectFile(XmlDocument doc)
        {
            if (doc == default(XmlDocument) || doc.DocumentElement == default(XmlElement)) { return false; }

            return Equals("SKTFContent", doc.DocumentElement.LocalName);
        }

        public bool IsEmptyFile(XmlDocument doc)
        {
            if (doc == default(XmlDocument) || doc.DocumentElement == default(XmlElement)) { return false; }

            XmlNodeList devicesNodes = doc.GetElementsByTagName("Devices");
            // Empty means not exactly one Devices element, or that element has no children; a null
            // document or root gives false.
            return devicesNodes == default(XmlNodeList) || devicesNodes.Count != 1 || devicesNodes.Item(0).ChildNodes.Count <= 0;
        }

        public bool IsProductIdMapping(XmlDocument doc)
        {
            if (doc == default(XmlDocument) || doc.DocumentElement == default(XmlElement)) { return false; }

            return Equals("ProductIdMapping", doc.DocumentElement.LocalName);
        }

        public bool IsRsaKey(XmlDocument doc)
        {
            if (doc == default(XmlDocument) || doc.DocumentElement == default(XmlElement)) { return false; }

            return Equals("RSAKeyValue", doc.DocumentElement.LocalName);
        }

        public bool KeyExist(ICyble miu)
        {
            try
            {
                // Presence is judged by the signature key alone; the manager throws when no key is
                // found, which is caught and read as false.
                return keysStoreMng.GetSignatureKey(DeviceIdFactory.CreateProductId(miu)) != default(byte[]);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool KeyExist(ProductId productId)
        {
            try
            {
                return keysStoreMng.GetSignatureKey(productId) != default(byte[]);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] ComputeCmac(ICyble miu, byte[] data)
        {
            return CryptoHelper.ComputeCmac(miu, data, keysStoreMng);
        }

        public IEnumerable<string> GetAllDeviceId()
        {
            return keysStoreMng.GetAllDeviceID();


        }


        public bool LoadKeys(Action<string> log, string path, string certificate, string upkFile, string mappingId = default(string))
        {
            // Argument order differs from ImportKeysFromSktf: certificate and upkFile swap places
            // here.
            return ImportKeysFromSktf(log, path, upkFile, certificate, mappingId);
        }

        public bool ImportKeysFromSktf(
            Action<string> log,
            string sktfPath, string upkFilePath, string utilityCertificateName, string keyMappingIdFile = default(string))
        {
            try
            {
                SktfData sktfData = LoadDataFromSktf(sktfPath, upkFilePath, utilityCertificateName);

                // A null load result returns false before anything is added or saved.
                if (sktfData == default(SktfData)) { return false; }

                List<SktfDevice> toBeSavedToKeyStoreFile = new List<SktfDevice>();
                SktfData dataToSave = new SktfData { Devices = toBeSavedToKeyStoreFile };
                foreach (SktfDevice device in sktfData.Devices)
                {
                    // Devices of other types are dropped before mapping and import.
                    if (Constants.SktfDeviceTypes.Any(elem => elem == device.Type))
                    {
                        toBeSavedToKeyStoreFile.Add(device);
                    }
                }

                // Both mappings read the same file; an empty path gives empty mappings, so ids are
                // logged and stored unchanged.
                dataToSave = TransformWhithMappingId(dataToSave, keyMappingIdFile);
                Dictionary<string, string> mapping = LoadMappingSerialNumber(keyMappingIdFile);
                foreach (SktfDevice device in dataToSave.Devices)
                {
                    string guidNumber = device.Id;
                    // After the transform, device.Id is the product-id string that keys the
                    // serial-number map, so mapped devices are logged as "id : serial".
                    if (mapping.ContainsKey(device.Id))
                    {
                        guidNumber += " : " + mapping[device.Id];
                    }

                    log(guidNumber);
                }


                AddSktfDataToKeyStore(dataToSave);
            }
            catch (ArgumentException argumentException)
            {
                // ArgumentException, including the one raised for a device id that is not a GUID,
                // is logged and rethrown as ApplicationException with the resource message; other
                // exceptions pass through.
                Logger.Instance.Warn("Error reading Sktf keys : " + argumentException.Message);
                throw new ApplicationException(ResxErrors.ErrorReadingKeysFile);
            }
            // Keys are saved once, after all devices are added; the result is SaveKeyStore's, so
            // an in-memory store gives false.
            return keysStoreMng.SaveKeyStore();
        }

        internal SktfData TransformWhithMappingId(SktfData data, string keyMappingIdFile)
        {
            Dictionary<Guid, string> mapping = LoadMappingId(keyMappingIdFile);
            // With no mapping entries, ids stay untouched and need not be GUIDs.
            if (mapping.Count < 1)
            {
                return data;
            }
            foreach (SktfDevice device in data.Devices)
            {
                try
                {
                    Guid id = Guid.Parse(device.Id);
                    if (!mapping.ContainsKey(id))
                    {
                        // GUIDs absent from the mapping keep their original id.
                        continue;
                    }

                    device.Id = mapping[id];
                }
                catch (Exception)
                {
                    Logger.Instance.Warn(string.Format("Error in Sktf mapping Id : [{0}] !!", device.Id));
                    // Guid.Parse failures land here, so once a mapping is in use any non-GUID
                    // device id aborts the whole import as an ArgumentException.
                    throw new ArgumentException("Device Guid");
                }
            }

            return data;
        }

        private Dictionary<string, string> LoadMappingSerialNumber(string file)
        {

            if (string.IsNullOrWhiteSpace(file))
            {
                return new Dictionary<string, string>();
            }

            Dictionary<string, string> mapping = new Dictionary<string, string>();
            foreach (Products bloc in ProductIdMappingHelper.LoadMapping(file).ProductIdMapping.Products)
            {
                // Only product types listed in Constants.MappingIdProductTypes are mapped.
                if (!Constants.MappingIdProductTypes.Any(elem => elem == bloc.ProductType))
                {
                    continue;
                }

                foreach (Product p in bloc.Product)
                {
                    // A repeated wireless M-Bus address makes Add throw ArgumentException, which
                    // the import reports as a read error.
                    mapping.Add(DeviceIdFactory.CreateProductId(p.WmBusAddress).GetString(), p.SerialNumber);
                }
            }

            return mapping;
        }

        private SktfData LoadDataFromSktf(string sktfPath, string upkFilePath, string utilityCertificateName)
        {

            System.Security.Cryptography.RSAParameters upkRsaParameters;
            try
            {
                // UPK format errors are logged with their inner-exception chain and rethrown
                // unchanged.
                upkRsaParameters = new RsaParametersHelper().GetRsaParametersFromUpk(upkFilePath);
            }
            catch (InvalidFileFormatException e)
            {
                keysStoreMng.LogLoadFileException(upkFilePath, e);
                throw;
            }


            // The provider is disposed in finally once loading ends, whether or not it succeeded.
            System.Security.Cryptography.RSACryptoServiceProvider certCryptoProvider = new CertificateHelper().GetCryptoProviderFromStore(utilityCertificateName);

            try
            {
                return SktfLoader.Create().LoadSktf(sktfPath, upkRsaParameters, certCryptoProvider);
            }
            catch (Exception ex)
            {
                keysStoreMng.LogLoadFileException(sktfPath, ex);
                // throw; keeps the original stack trace.
                throw;
            }
            finally { certCryptoProvider.Dispose(); }
        }

        private void AddSktfDataToKeyStore(SktfData sktfData)
        {
            // Makes sure a store exists before keys are added.
            keysStoreMng.CreateKeyStoreIfNotExist();

            int deviceCount = 0;
            foreach (SktfDevice device in sktfData.Devices)
            {
                DeviceId deviceId = new DeviceId(device);
                int count = 0;
                foreach (ISktfKey key in device.Keys)
                {
                    // Keys not in the Valid state are skipped and not counted.
                    if (key.State != KeyState.Valid) { continue; }

                    byte[] bytes = key.GetKey();
                    // The SKTF key type number is cast straight to KeyType, so both numberings
                    // must agree.
                    keysStoreMng.AddDeviceKey(deviceId, (KeyType)key.Type, bytes);
                    // Zeroing the array GetKey returned limits how long decrypted key material
                    // stays in memory.
                    Array.Clear(bytes, 0, bytes.Length);
                    count++;
                }

                Logger.Instance.Debug("{0} key(s) imported for device {1}", count, deviceId.ProductId);
                // A device counts even when none of its keys were valid.
                deviceCount++;
            }

            Logger.Instance.Info("Keys imported for {0} device(s)", deviceCount);
        }

        private Dictionary<Guid, string> LoadMappingId(string file)
        {

            // An empty or whitespace path means no mapping.
            if (string.IsNullOrWhiteSpace(file))
            {
                return new Dictionary<Guid, string>();
            }

            Dictionary<Guid, string> mapping = new Dictionary<Guid, string>();
            foreach (Products bloc in ProductIdMappingHelper.LoadMapping(file).ProductIdMapping.Products)
            {
                if (!Constants.MappingIdProductTypes.Any(elem => elem == bloc.ProductType))
                {
                    continue;
                }

                foreach (Product p in bloc.Product)
                {
                    // Maps each device GUID to its product-id string; a repeated GUID makes Add
                    // throw ArgumentException.
                    mapping.Add(p.DeviceId, DeviceIdFactory.CreateProductId(p.WmBusAddress).GetString());
                }
            }

            return mapping;
        }
    }
}
