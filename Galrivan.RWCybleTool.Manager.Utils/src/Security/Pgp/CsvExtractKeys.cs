/*
 * Reads a semicolon-separated key export in which the second line is the header. Its column names
 * give the positions of meter id, manufacturer id, version, device type and key, and each later
 * line becomes a device id paired with its key bytes. Lines that fail to parse are logged at debug
 * level and skipped, so the result holds only rows that converted fully.
 */
using System;
using System.Collections.Generic;
using Galrivan.Mcn.Utils.Extension;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Security.Meters;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Pgp
{
    internal static class CsvExtractKeys
    {
        /// <summary>
        /// Zero-based index of the header line; the first line is ignored and data starts on the
        /// line after it.
        /// </summary>
        private const int DATA_HEADER_POS = 1;

        public static IList<KeyValuePair<DeviceId, byte[]>> ExtractKeys(string[] lines)
        {
            List<KeyValuePair<DeviceId, byte[]>> keys = new List<KeyValuePair<DeviceId, byte[]>>();
            int meterIdIndex;
            int manuIndex;
            int versionIndex;
            int deviceTypeIndex;
            int keyIndex;
            // lines needs at least two entries, or reading the header throws.
            GetIndexes(lines[DATA_HEADER_POS], out meterIdIndex, out manuIndex, out versionIndex, out deviceTypeIndex,
                       out keyIndex);

            for (int index = DATA_HEADER_POS + 1; index < lines.Length; index++)
            {
                string[] tab = GetDataFromLine(lines[index]);
                try
                {
                    ProductId productId = new ProductId();
                    productId.IdentificationNumber = int.Parse(tab[meterIdIndex].Trim());
                    productId.VersionNumber = int.Parse(tab[versionIndex].Trim());
                    productId.DeviceType = byte.Parse(tab[deviceTypeIndex].Trim());
                    // The manufacturer column is a decimal number turned into its four
                    // BitConverter bytes, for example 1234 becomes D2 04 00 00 on a little-endian
                    // machine, then passed through AdjustSize(2) before SetValues.
                    byte[] manuIdBytes = BitConverter.GetBytes(int.Parse(tab[manuIndex].Trim())).AdjustSize(2);
                    productId.ManufacturerIdObject.SetValues(manuIdBytes);
                    keys.Add(new KeyValuePair<DeviceId, byte[]>(
                        new DeviceId(productId),
                        Galrivan.RWCybleTool.Utils.Utils.Converter(tab[keyIndex].Trim())));
                }
                catch
                {
                    Logger.Instance.Debug("Pgp no product id and key extracted in line :" + lines[index]);
                }
            }

            return keys;
        }

        private static void GetIndexes(
            string line,
            out int indexMeterId,
            out int indexManufacturerId,
            out int indexVersion,
            out int indexDeviceType,
            out int indexKey)
        {
            // Each index stays -1 when its column name is absent; a repeated name keeps the last
            // position.
            indexKey = -1;
            indexMeterId = -1;
            indexManufacturerId = -1;
            indexVersion = -1;
            indexDeviceType = -1;

            string[] tab = GetDataFromLine(line);
            for (int index = 0; index < tab.Length; index++)
            {
                string value = tab[index].Trim();
                if (value == "DataBlockAuthentificationKey")
                {
                    indexKey = index;
                }
                else if (value == "WmBusAddress_MeterId")
                {
                    indexMeterId = index;
                }
                else if (value == "WmBusAddress_ManufacturerId")
                {
                    indexManufacturerId = index;
                }
                else if (value == "WmBusAddress_Version")
                {
                    indexVersion = index;
                }
                else if (value == "WmBusAddress_DeviceType")
                {
                    indexDeviceType = index;
                }
            }
        }

        private static string[] GetDataFromLine(string line)
        {
            return line.Split(new[] { ';' });
        }
    }
}
