/*
 * Holds a meter manufacturer code as text and converts it to and from the two-byte form used at
 * the start of ProductId's 8-byte layout. The text is three capital letters with an optional
 * trailing '*', or "@@@". The '*' stands for the customer-serial-number flag, kept as bit 7 of the
 * second byte. Both the Address setter and SetValues keep IsCustomerSerialNumberUsed in step with
 * the text.
 */
using System;
using System.Text.RegularExpressions;
using Galrivan.Mcn.Utils.Extension;
using Galrivan.RWCybleTool.Manager.Utils.Security.Helper;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Meters
{
    public class ManufacturerId : IEquatable<ManufacturerId>
    {
        private const char IndicatorCustomerSerialNumberUsed = '*';
        private const byte CustomerSerialNumberUsedMask = 128;

        private string address;
        public string Address
        {
            get { return address; }
            set
            {
                // "ABC", "ABC*" and "@@@" match; "abc", "AB" and "@@@*" do not. A null value makes
                // Regex.IsMatch throw ArgumentNullException.
                Regex regex = new Regex(@"^(([A-Z]{3}\*?)|@@@)$");
                if (!regex.IsMatch(value))
                {
                    throw new ArgumentException("Manufacturer ID isn't in a good format (three letters and casual star");
                }
                address = value;
                char[] test = address.ToCharArray();
                IsCustomerSerialNumberUsed = (test.Length == 4) && (test[3].Equals('*'));
            }
        }

        public bool IsCustomerSerialNumberUsed { get; private set; }

        public ManufacturerId()
        {
            address = String.Empty;
        }

        /// <summary>
        /// Needs at least two bytes; the '*' is appended when the flag bit is set, so text and flag
        /// round-trip through GetBytes.
        /// </summary>
        internal void SetValues(byte[] bytes)
        {
            IsCustomerSerialNumberUsed = bytes[1].IsBitSet(7);
            address = bytes.ByteToStringID();

            if (IsCustomerSerialNumberUsed)
            {
                address += IndicatorCustomerSerialNumberUsed;
            }
        }

        internal byte[] GetBytes()
        {
            char[] val = Address.ToCharArray();
            int arrayVal = 0;
            if ((val.Length == 3) || (val.Length == 4))
            {
                // Each character minus '@' fills five bits, e.g. "ABC" gives 1*1024 + 2*32 + 3 =
                // 1091 and "@@@" gives 0; the '*' is not encoded here, and an empty address also
                // gives 0.
                arrayVal = (val[0] - 0x40) * 32 * 32 + (val[1] - 0x40) * 32 + (val[2] - 0x40);
            }

            byte[] output = BitConverter.GetBytes(arrayVal).AdjustSize(2);
            // First Octet
            output[1] = (byte)(output[1] | ((IsCustomerSerialNumberUsed) ? CustomerSerialNumberUsedMask : 0));

            return output;
        }

        public bool Equals(ManufacturerId other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Compares the full text, so "ABC" and "ABC*" are different manufacturers.
            return Equals(other.Address, Address);
        }

        public override string ToString()
        {
            return Address ?? String.Empty;
        }
    }
}
