/*
 * Extends the shared crypto checks for Sktf files: importing or loading keys from a upk file and
 * certificate name with an optional mapping id and a log callback, computing a CMAC for a MIU,
 * listing device ids, and recognising mapping or RSA key documents.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Sktf
{
    public interface ISktfCryptography : ICryptography
    {
        bool ImportKeysFromSktf(Action<string> log, string sktfPath, string upkFilePath, string utilityCertificateName, string keyMappingIdFile = null);
        bool LoadKeys(Action<string> log, string path, string certificate, string upkFile, string mappingId = null);
        byte[] ComputeCmac(ICyble miu, byte[] data);
        IEnumerable<string> GetAllDeviceId();
        bool KeyExist(ProductId productId);
        bool IsProductIdMapping(XmlDocument doc);
        bool IsRsaKey(XmlDocument doc);
    }
}
