/*
 * Turns stored meter id strings into device ids and compares them by value.
 * DeviceIdFactory.CreateDeviceId first tries the numeric form that ProductId.GetString writes,
 * which becomes a DeviceId. If that throws, it tries the "@@@-" prefixed SimpleIdentifier, and
 * otherwise keeps the raw text as an ErrorIdentifier, which logs an error when created. DeviceId
 * wraps a ProductId and reads two text forms: Parse takes the letter form from ProductId.ToString,
 * while FromXmlString and the SktfDevice constructor take the numeric form that ToXmlString
 * writes. Each type compares and hashes only its own value, so an ErrorIdentifier, a
 * SimpleIdentifier and a DeviceId never equal one another.
 */
using System;
using System.Collections.Generic;
using Galrivan.Mcn.Utils.Extension;
using Galrivan.Mcn.Utils.KeyStore;
using Galrivan.Mcn.Utils.ProductIdMapping;
using Galrivan.Mcn.Utils.Sktf;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Security.Meters;
using Logger = Galrivan.RWCybleTool.Utils.Logger;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Meters
{
    /// <summary>
    /// Last-resort id that keeps text no other format accepted, unchanged, so it can still be
    /// stored and compared.
    /// </summary>
    class ErrorIdentifier : AbstractDeviceId
    {
        public string Identifier { get; private set; }
        
        public ErrorIdentifier(string id)
        {
            Identifier = id;
            // The log call sits in the constructor, so every instance, including one made through
            // Parse, writes one error entry.
            Logger.Instance.Log(Logger.Module.Utils, Logger.Level.Error, "Load crypto keys in store - Error key id: " + id);
        }

        /// <summary>
        /// Null, empty or whitespace-only text gives null; any other text is accepted, which is why
        /// CreateDeviceId tries this parser last.
        /// </summary>
        public static AbstractDeviceId Parse(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }
          
            return new ErrorIdentifier(data);
        }

        public override bool Equals(object obj)
        {
            ErrorIdentifier id = obj as ErrorIdentifier;
            // Case-sensitive comparison of the raw text; any object that is not an ErrorIdentifier
            // gives false.
            return id != null && Identifier.Equals(id.Identifier);
        }

        public override bool Equals(AbstractDeviceId other)
        {
            return Equals((object)other);
        }

        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }

        public override string ToXmlString()
        {
            // The stored form is the raw text itself, so feeding it back to CreateDeviceId fails
            // the same earlier parses and yields an equal ErrorIdentifier.
            return ToString();
        }

        public override string ToString()
        {
            return Identifier;
        }
    }

    /// <summary>
    /// IDs to identify unknow miu
    /// </summary>
    public class SimpleIdentifier : AbstractDeviceId
    {
        /// <summary>
        /// Prefix that Parse strips and ToString adds back: "@@@-1234" parses to Identifier "1234",
        /// and ToString returns "@@@-1234" again.
        /// </summary>
        private const string header = "@@@-";

        public string Identifier { get; private set; }

        /// <summary>
        /// Takes the id without the prefix; text that already carries it would show the prefix
        /// twice in ToString.
        /// </summary>
        public SimpleIdentifier(string miu)
        {
            Identifier = miu;
        }

        public static AbstractDeviceId Parse(string data)
        {
            // Null text, text shorter than the prefix, or text not starting with it gives null, so
            // the factory falls through to ErrorIdentifier; "@@@-" alone gives an empty
            // Identifier.
            if (data == null || data.Length < header.Length || data.Substring(0, header.Length) != header)
            {
                return null;
            }

              return new SimpleIdentifier(data.Substring(header.Length));
        }

        public override string ToXmlString()
        {
            return ToString();
        }

        public override string ToString()
        {
            return header + Identifier.ToString();
        }

        public override bool Equals(AbstractDeviceId other)
        {
            return Equals((object)other);
        }

        public override bool Equals(object obj)
        {
            SimpleIdentifier id = obj as SimpleIdentifier;
            // Only the part after the prefix is compared, case-sensitively.
            return id != null && Identifier.Equals(id.Identifier);
        }

        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }
    }

    /// <summary>
    /// Device id backed by a ProductId; equality, hash and both text forms are delegated to that
    /// ProductId.
    /// </summary>
    public class DeviceId : AbstractDeviceId
    {
        public ProductId ProductId { get; private set; }

        /// <summary>
        /// Starts from an empty ProductId; the factory fills it afterwards through FromXmlString.
        /// </summary>
        public DeviceId()
        {
            ProductId = new ProductId();
        }

        /// <summary>
        /// Copies the four fields into this object's own ProductId; the ManufacturerId setter
        /// checks the letter format, so a bad code throws ArgumentException here.
        /// </summary>
        public DeviceId(IProductId nodeAddress)
            : this()
        {
            if (nodeAddress == null)
            {
                throw new ArgumentNullException();
            }
            ProductId.DeviceType = nodeAddress.DeviceType;
            ProductId.IdentificationNumber = nodeAddress.IdentificationNumber;
            ProductId.ManufacturerId = nodeAddress.ManufacturerId;
            ProductId.VersionNumber = nodeAddress.VersionNumber;
        }

        /// <summary>
        /// The device Id is read in the numeric form, the same as FromXmlString.
        /// </summary>
        public DeviceId(SktfDevice device)
            : this()
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            SetProductIdFromString(device.Id);
        }

        /// <summary>
        /// Expects the letter form, e.g. "ABC-00001234-01-7" gives manufacturer "ABC", number 1234,
        /// version 1, type 7.
        /// </summary>
        public static DeviceId Parse(string id)
        {
            return CreateFromString(id);
        }

        /// <summary>
        /// Writes the numeric manufacturer form rather than ToString's letter form; FromXmlString
        /// reads it back.
        /// </summary>
        public override string ToXmlString()
        {
            return GetStringFromProductId();
        }

        public void FromXmlString(string xmlString)
        {
            SetProductIdFromString(xmlString);
        }

        public override string ToString()
        {
            return ProductId.ToString();
        }

        public override bool Equals(AbstractDeviceId other)
        {
            return Equals((object)other);
        }

        public override bool Equals(object obj)
        {
            DeviceId id = obj as DeviceId;
            return id != null && ProductId.Equals(id.ProductId);
        }

        public override int GetHashCode()
        {
            return ProductId.GetHashCode();
        }

        /// <summary>
        /// Splits on '-' and checks each part in turn. LogNotCorrectlyId always throws, so each
        /// later step runs only after the earlier checks passed. A four-character code such as
        /// "ABC*" fails the length check, so the customer-serial flag cannot be given in this form.
        /// </summary>
        private static DeviceId CreateFromString(string idString)
        {
            if (string.IsNullOrWhiteSpace(idString))
            {
                Logger.Instance.Warn("ID string cannot be empty or only whitespaces", "idString");
                throw new ArgumentException("ID string cannot be empty or only whitespaces", "idString");
            }
            string[] expectedIdFormat = idString.Split('-');
            if (expectedIdFormat.Length != 4)
            {
                LogNotCorrectlyId(idString);
            }
            if (expectedIdFormat[0].Length != 3)
            {
                LogNotCorrectlyId(idString);
            }
            // The setter applies ManufacturerId's pattern, so three characters like "abc" still
            // throw ArgumentException here.
            ProductId id = new ProductId { ManufacturerId = expectedIdFormat[0] };
            int intResult;
            if (!int.TryParse(expectedIdFormat[1], out intResult))
            {
                LogNotCorrectlyId(idString);
            }
            id.IdentificationNumber = intResult;

            byte byteResult;
            if (!byte.TryParse(expectedIdFormat[2], out byteResult))
            {
                LogNotCorrectlyId(idString);
            }
            id.VersionNumber = byteResult;

            if (!byte.TryParse(expectedIdFormat[3], out byteResult))
            {
                LogNotCorrectlyId(idString);
            }
            id.DeviceType = byteResult;
            // Passing the ProductId through the IProductId constructor copies its fields into a
            // fresh ProductId.
            return new DeviceId(id);
        }

        /// <summary>
        /// Reads the numeric form "manufacturer-number-version-type" and packs it into the 8-byte
        /// layout that ProductId's IReadableDataObject.SetValues decodes: 2 manufacturer bytes, 4
        /// BCD bytes, version, type. Null text throws ArgumentNullException, and blank or malformed
        /// text throws ArgumentException.
        /// </summary>
        private void SetProductIdFromString(string idString)
        {
            if (idString == null)
            {
                Logger.Instance.Warn("idString");
                throw new ArgumentNullException("idString");
            }
            if (string.IsNullOrWhiteSpace(idString))
            {
                Logger.Instance.Warn("ID string cannot be empty or only whitespaces", "idString");
                throw new ArgumentException("ID string cannot be empty or only whitespaces", "idString");
            }
            string[] expectedIdFormat = idString.Split('-');
            if (expectedIdFormat.Length != 4)
            {
                LogNotCorrectlyId(idString);
            }

            ushort manufacturerId;
            if (!ushort.TryParse(expectedIdFormat[0], out manufacturerId))
            {
                LogNotCorrectlyId(idString);
            }
            // The two bytes come in the platform's byte order. ManufacturerId.SetValues takes bit
            // 7 of the second byte as the customer-serial flag, so on a little-endian machine
            // values from 32768 up set it.
            List<byte> resultArray = new List<byte>(BitConverter.GetBytes(manufacturerId));

            int intResult;
            if (!int.TryParse(expectedIdFormat[1], out intResult))
            {
                LogNotCorrectlyId(idString);
            }
            resultArray.AddRange(IntegerExtension.IntegerToBcd(intResult, 4));

            byte byteResult;
            if (!byte.TryParse(expectedIdFormat[2], out byteResult))
            {
                LogNotCorrectlyId(idString);
            }
            resultArray.Add(byteResult);

            // Order matters: version is appended before device type to match offsets 6 and 7 in
            // ProductId.
            if (!byte.TryParse(expectedIdFormat[3], out byteResult))
            {
                LogNotCorrectlyId(idString);
            }
            resultArray.Add(byteResult);

            ((IReadableDataObject)ProductId).SetValues(resultArray.ToArray());
        }

        /// <summary>
        /// Logs a warning and always throws ArgumentException, which is how every format check
        /// above stops the parse.
        /// </summary>
        private static void LogNotCorrectlyId(string idString)
        {
            Logger.Instance.Warn(string.Format(String.Format("ID string ({0}) is not correctly formatted", idString), "idString"));
            throw new ArgumentException(string.Format("ID string ({0}) is not correctly formatted", idString), "idString");
        }

        private string GetStringFromProductId()
        {
            return ProductId.GetString();
        }
    }

    /// <summary>
    /// Builds AbstractDeviceId values from stored strings and offers helpers that build a ProductId
    /// from other address types.
    /// </summary>
    class DeviceIdFactory : IDeviceIdFactory
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned, dispose managed in factory caller")]
        public AbstractDeviceId CreateDeviceId(string idString)
        {
            // Any exception from the numeric parse is caught. For example, "@@@-42" has two parts,
            // so it becomes a SimpleIdentifier "42". The letter form "ABC-00001234-01-7" fails the
            // ushort parse and matches no prefix, so it becomes an ErrorIdentifier. Null or blank
            // text makes all three attempts fail and the result is null.
            try
            {
                DeviceId id = new DeviceId();

                id.FromXmlString(idString);

                return id;
            }
            catch
            {
                AbstractDeviceId id =  SimpleIdentifier.Parse(idString);

                return id != null ? id : ErrorIdentifier.Parse(idString);
            }
        }

        /// <summary>
        /// Null miu gives null; a non-numeric miu.Id makes Int32.Parse throw, and the manufacturer
        /// text must pass ManufacturerId's format check.
        /// </summary>
        internal static ProductId CreateProductId(ICyble miu)
        {
            if (miu == null)
            {
                return null;
            }
            return new ProductId
                {
                    DeviceType = miu.MiuAddress.Device,
                    IdentificationNumber = Int32.Parse(miu.Id),
                    ManufacturerId = miu.Manufacturer,
                    VersionNumber = miu.MiuAddress.Version
                };
        }

        /// <summary>
        /// Null or empty id or manufacturer gives null; whitespace-only miuId passes this check but
        /// Int32.Parse then throws.
        /// </summary>
        internal static ProductId ProductId(string miuId, string manufacturer, byte version, byte device)
        {
            if (string.IsNullOrEmpty(miuId) || string.IsNullOrEmpty(manufacturer))
            {
                return null;
            }
            return new ProductId
            {
                DeviceType = device,
                IdentificationNumber = Int32.Parse(miuId),
                ManufacturerId = manufacturer,
                VersionNumber = version
            };
        }

        /// <summary>
        /// The numeric manufacturer is turned to text by Cyble.ManufacturerCode, and that text must
        /// pass ManufacturerId's format check or ArgumentException is thrown.
        /// </summary>
        internal static ProductId CreateProductId(WmBusAddress address)
        {
            return new ProductId
            {
                DeviceType = address.DeviceType,
                IdentificationNumber = address.MeterId,
                ManufacturerId = Cyble.ManufacturerCode(address.ManufacturerId),
                VersionNumber = address.Version
            };
        }
    }
}
