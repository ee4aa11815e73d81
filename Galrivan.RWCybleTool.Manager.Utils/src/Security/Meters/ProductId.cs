/*
 * Represents a meter identity of four fields: manufacturer, identification number, version and
 * device type. Its 8-byte form is 2 manufacturer bytes, 4 BCD bytes of the number, then one
 * version byte and one type byte. GetBytes builds that layout and IReadableDataObject.SetValues
 * reads it back, while FillFromFrameHeader copies whichever fields an M-Bus header holds. ToString
 * writes the letter form and GetString the numeric form, which DeviceId parses. Equality and hash
 * use all four fields, and CompareTo orders by the 8-byte value.
 */
using System;
using Galrivan.Mcn.Utils.Extension;
using Galrivan.RWCybleTool.Manager.Utils.Security.Helper;
using Galrivan.RWCybleTool.Utils.Security.Meters;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Meters
{
    public class ProductId : IProductId, IReadableDataObject, IEquatable<ProductId>, IComparable<ProductId>
    {
        private const int ManufacturerIdSize = 2;
        internal const int IdentificationNumberSize = 4;
        internal const int ByteArrayLength = 8;

        public string ManufacturerId
        {
            get { return ManufacturerIdObject.Address; }
            set { ManufacturerIdObject.Address = value; }
        }

        public bool IsCustomerSerialNumberUsedInLinkLayer
        {
            get { return ManufacturerIdObject.IsCustomerSerialNumberUsed; }
        }

        /// <summary>
        /// The ManufacturerId string property and the customer-serial flag both read through this
        /// object.
        /// </summary>
        internal ManufacturerId ManufacturerIdObject { get; set; }
        public int IdentificationNumber { get; set; }
        /// <summary>
        /// Kept as int but written as one byte, so GetBytes accepts only 0 to 255.
        /// </summary>
        public int VersionNumber { get; set; }
        public byte DeviceType { get; set; }

        public ProductId()
        {
            ManufacturerIdObject = new ManufacturerId();
        }

        /// <summary>
        /// Decodes the layout GetBytes writes: manufacturer and number are taken in sequence
        /// through the shared index, then version and type from fixed offsets 6 and 7, so fewer
        /// than 8 bytes throws. A fresh ManufacturerId is built first so no earlier text or flag
        /// survives.
        /// </summary>
        void IReadableDataObject.SetValues(byte[] bytes)
        {
            int index = 0;
            ManufacturerIdObject = new ManufacturerId();
            ManufacturerIdObject.SetValues(Helper.Utils.GetValueFromFrame(bytes, ManufacturerIdSize, ref index));
            Byte[] idNumberBytes = Helper.Utils.GetValueFromFrame(bytes, IdentificationNumberSize, ref index);
            IdentificationNumber = idNumberBytes.BcdToInteger();
            VersionNumber = Convert.ToInt32(bytes[6]);
            DeviceType = bytes[7];
        }

        public byte[] GetBytes()
        {
            byte[] result = new byte[8];
            byte[] input = ManufacturerIdObject.GetBytes();
            Array.Copy(input, result, input.Length);
            byte[] idConvertedInBcd = IdentificationNumber.IntegerToBcd(IdentificationNumberSize);
            Array.Copy(idConvertedInBcd, 0, result, 2, idConvertedInBcd.Length);
            // Convert.ToByte throws OverflowException for a version below 0 or above 255.
            result[6] = Convert.ToByte(VersionNumber);
            result[7] = DeviceType;
            return result;
        }

        /// <summary>
        /// A null header is ignored, and each field is copied only when the header has it, so
        /// missing fields keep their earlier values.
        /// </summary>
        public void FillFromFrameHeader(Galrivan.MBusDriver.API.DataObject.Header.HeaderBlock header)
        {
            if (header == null)
            {
                return;
            }

            if (header.IdNumber != null)
            {
                IdentificationNumber = header.IdNumber.Value;
            }
            if (header.Version != null)
            {
                VersionNumber = header.Version.Value;
            }
            if (header.ManufacturerIdNumber != null)
            {
                // The header's numeric manufacturer is cut to two bytes so
                // ManufacturerId.SetValues can decode both the letters and the '*' flag from it.
                byte[] bytes = BitConverter.GetBytes(header.ManufacturerIdNumber.Value).AdjustSize(2);
                ManufacturerIdObject.SetValues(bytes);
            }
            if (header.DeviceType != null)
            {
                DeviceType = (byte)header.DeviceType.Value;
            }
        }

        public bool Equals(ProductId other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The manufacturer is compared as text, so a difference only in the '*' flag makes the
            // ids unequal.
            return Equals(other.ManufacturerId, ManufacturerId) && other.IdentificationNumber == IdentificationNumber &&
                   other.VersionNumber == VersionNumber && Equals(other.DeviceType, DeviceType);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type check, so an instance of a derived type never equals a ProductId here.
            if (obj.GetType() != typeof(ProductId))
            {
                return false;
            }
            return Equals((ProductId)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var result = ManufacturerId.GetHashCode();
                result = (result * 397) ^ IdentificationNumber.GetHashCode();
                result = (result * 397) ^ VersionNumber.GetHashCode();
                result = (result * 397) ^ DeviceType.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Null sorts before any id; unequal ids are ordered by their 8-byte form as converted by
        /// BytesToUnsignedLong.
        /// </summary>
        public int CompareTo(ProductId other)
        {
            if (other == null)
            {
                return 1;
            }
            if (Equals(other))
            {
                return 0;
            }
            ulong local = GetBytes().BytesToUnsignedLong();
            ulong target = other.GetBytes().BytesToUnsignedLong();
            return local.CompareTo(target);
        }

        public override string ToString()
        {
            // Letter form, e.g. "ABC", 1234, 1, 7 gives "ABC-00001234-01-7"; DeviceId.Parse reads
            // it back.
            return string.Format("{0}-{1:00000000}-{2:00}-{3}", ManufacturerId, IdentificationNumber, VersionNumber, DeviceType);
        }

        public string GetString()
        {
            // Numeric form read by DeviceId.FromXmlString. On a little-endian machine "ABC" gives
            // "1091-00001234-01-7", and "ABC*" adds 32768 for the flag bit, giving 33859.
            return string.Format("{0:0000}-{1:00000000}-{2:00}-{3}", BitConverter.ToUInt16(ManufacturerIdObject.GetBytes(), 0), IdentificationNumber, VersionNumber, DeviceType);
        }
    }
}
