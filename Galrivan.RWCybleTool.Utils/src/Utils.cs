/*
 * Converts between boxed values, strings, byte arrays and BCD digits for frame handling and
 * display. The As* methods unbox a fixed set of integer, floating and string types. ToString picks
 * a display format by trying bool, then integer, then grouped-double conversion, and each helper
 * returns null to pass to the next. Little-endian helpers turn integers and BCD digits into bytes
 * and back, and the hex converters map byte arrays to lowercase text. Now shifts local time back
 * one hour when Configuration turns daylight saving off.
 */
namespace Galrivan.RWCybleTool.Utils
{
    using Converters;
    using Product;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public static class Utils
    {
        /// <summary>
        /// Widens the listed types to uint without overflow checks. A short goes through ushort, so
        /// -1 gives 65535, while an int -1 gives 4294967295. Strings use UInt32.Parse, which throws
        /// on negative or non-numeric text, and any other type throws.
        /// </summary>
        public static uint AsUint(object value)
        {
            if (value is byte)
            {
                return (byte)value;
            }
            if (value is short)
            {
                return (ushort)(short)value;
            }
            if (value is ushort)
            {
                return (ushort)value;
            }
            if (value is int)
            {
                return (uint)(int)value;
            }
            if (value is uint)
            {
                return (uint)value;
            }
            if (value is string)
            {
                return UInt32.Parse(value.ToString());
            }
            throw new Exception("Utils.AsUint unknown type :" + value.GetType().Name);
        }

        /// <summary>
        /// Matches the exact runtime type, so a boxed long, enum or char returns null. A uint above
        /// int.MaxValue wraps, e.g. 4294967295 becomes -1. A string that int.Parse rejects also
        /// returns null.
        /// </summary>
        private static int? AsIntHelper(object value)
        {
            Type t = value.GetType();
            if (typeof(byte) == t) { return (byte)value; }
            if (typeof(short) == t) { return (short)value; }
            if (typeof(ushort) == t) { return (ushort)value; }
            if (typeof(int) == t) { return (int)value; }
            if (typeof(uint) == t) { return (int)(uint)value; }
            if (typeof(string) == t) { return IntParse(value.ToString()); }
            return null;
        }

        /// <summary>
        /// Swallows every parse failure and returns null, so callers can fall back to another
        /// conversion.
        /// </summary>
        private static int? IntParse(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Throws for unmatched types and also for strings that are not valid integers; in that
        /// case the message names String.
        /// </summary>
        public static int AsInt(object value)
        {
            int? ret = AsIntHelper(value);
            if (null != ret) 
            {
                return (int)ret;
            }
            
            throw new Exception("Utils.AsInt unknown type :" + value.GetType().Name);
        }

        public static double AsDouble(object value)
        {
            Type t = value.GetType();
            // A float passes through decimal, which keeps about seven significant digits, so 0.1f
            // yields 0.1 rather than 0.100000001490116. NaN or infinity makes that conversion
            // throw OverflowException.
            if (typeof(float) == t) { return (double)(decimal)(float)value; }
            if (typeof(double) == t) { return (double)value; }
            if (typeof(decimal) == t) { return (double)(decimal)value; }

            // The rest non floating typed values can be converted from int
            // Check the unsigned, if failed, check the signed
            int? intVal = AsIntHelper(value);
            if (null != intVal) 
            {
                return (double)(int)intVal;
            }
            
            // Reached by non-integer strings and by types such as long. The text is parsed with
            // the invariant culture, so "1.5" gives 1.5 in any culture, whereas integer strings
            // were already parsed with the current culture.
            try
            {
                // Try for other non predifened type
                return double.Parse(value.ToString(), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new Exception("Utils.AsDouble unknown type :" + t.Name);
            }
        }

        /// <summary>
        /// Strings and dates pass through unchanged, so a numeric string is never regrouped. The
        /// order matters: bool is tested before integers, and integers before doubles, so whole
        /// numbers stay without separators and only floating values get digit grouping.
        /// </summary>
        public static string ToString(object value)
        {
            if (null == value) { return null; }

            if ((value is string) || (value is DateTime)) { return value.ToString(); }
            
            if (typeof(ProductType) == value.GetType()) { 
                return ProductHelper.ToString((ProductType)value);
            }
            string ret = ToStringBool(value);
            if (null != ret) { return ret; }

            ret = ToStringInt(value);
            if (null != ret) { return ret; }
            
            ret = ToStringDouble(value);
            if (null != ret) { return ret; }
            
            return value.ToString();
        }
        internal static string ToStringBool(object value)
        {
            if (value is bool) { return BoolToString.Convert((bool)value); }
            return null;
        }
        
        /// <summary>
        /// Int and derivated are raw int, no separators
        /// </summary>
        private static string ToStringInt(object value)
        {
            // Any exception, including the one AsUint throws for an unmatched type, yields null,
            // so ToString moves on to the double format.
            try
            {
                int? val = AsIntHelper(value);
                if (null != val) { return ((int)val).ToString(); }
                return AsUint(value).ToString();
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Append ' ' every three char
        /// </summary>
        internal static string ToStringDouble(object value)
        {
            try
            {
                double val = AsDouble(value);
                // Formats with the current culture, then splits on that culture's currency decimal
                // separator to isolate the integer part.
                string str = val.ToString(CultureInfo.CurrentCulture);
                if (string.IsNullOrEmpty(str)) { return str; }

                // Look for the decimal separator to split the integer part from decimal
                string sep = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                string[] parts = str.Split(sep.ToCharArray());
                int strLen = parts[0].Length;
                // if the integer part as less than four chars, just return the decimal as ToString conversion
                if (strLen < 4) { return str; }

                // Compute the size of the first group
                int start = strLen % 3;
                // The first group holds the leftover digits, or three when the length divides
                // evenly. For 1234567.89 the integer part has 7 chars and start is 1, giving "1
                // 234 567" followed by the separator and "89".
                start = (0 == start) ? 3 : start;

                int j = 0;
                var value3Groups = new System.Text.StringBuilder(str.Substring(0, start));
                j += start;
                for (; j < strLen; j += 3)
                {
                    value3Groups.Append(" ");
                    value3Groups.Append(str.Substring(j, 3));
                }
                // No decimal part, return
                if (2 > parts.Length || string.IsNullOrEmpty(parts[1]))
                {
                    // A whole double such as 1234.0 formats as "1234" with no decimal part and
                    // ends here as "1 234".
                    return value3Groups.ToString();
                }
                value3Groups.Append(sep);
                value3Groups.Append(parts[1]);
                return value3Groups.ToString();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns 0 for null, empty and unparsable text alike and logs failures at Debug level, so
        /// a result of 0 does not show whether parsing succeeded.
        /// </summary>
        public static int IntConverter(string value)
        {
            try
            {
                return string.IsNullOrEmpty(value) ? 0 : int.Parse(value);
            }
            catch (Exception exc)
            {
                // Log.
                Logger.Instance.Log(Logger.Module.Commands, Logger.Level.Debug, string.Format("Utils.IntConverter can't convert [{0}] exception [{1}]", value, exc.Message));
            }
            return 0;
        }

        /// <summary>
        /// Same contract as IntConverter but for uint; negative text fails to parse and gives 0.
        /// </summary>
        public static uint UIntConverter(string value)
        {
            try
            {
                return string.IsNullOrEmpty(value) ? 0 : uint.Parse(value);
            }
            catch (Exception exc)
            {
                // Log.
                Logger.Instance.Log(Logger.Module.Commands, Logger.Level.Debug, string.Format("Utils.UIntConverter can't convert [{0}] exception [{1}]", value, exc.Message));
            }
            return 0;
        }

        /// <summary>
        /// Reads two hex digits per byte, e.g. "0A1b" gives {0x0A, 0x1B}, and null or empty text
        /// returns null. An odd length makes the last Substring throw, and non-hex characters throw
        /// FormatException.
        /// </summary>
        public static byte[] Converter(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            int length = text.Length;
            int index = 0;
            var data = new byte[length / 2];
            for (int i = 0; i < length; i += 2)
            {
                data[index++] = byte.Parse(text.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return data;
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff". Null or empty
        /// arrays give an empty string rather than null, unlike the reverse overload.
        /// </summary>
        public static string Converter(byte[] data)
        {
            if (null == data || 0 == data.Length)
            {
                return string.Empty;
            }
            string txt = data.Aggregate(string.Empty, (current, elem) => current + string.Format("{0:x2}", elem));
            return txt;
        }

        #region bytes <-> values conversions
        /// <summary>
        /// Little-endian two's complement: 0x1234 gives {0x34, 0x12} and -2 gives {0xFE, 0xFF}.
        /// </summary>
        public static byte[] GetBytes(short value)
        {
            return new[] { (byte) value, (byte) (value >> 8) };
        }
        /// <summary>
        /// Least significant byte first; the arithmetic shift carries the sign, so -1 gives four
        /// 0xFF bytes.
        /// </summary>
        public static byte[] GetBytes(int value)
        {
            var res = new[] { (byte)value, (byte)0, (byte)0, (byte)0 };
            value >>= 8;
            res[1] = (byte)value;
            value >>= 8;
            res[2] = (byte)value;
            value >>= 8;
            res[3] = (byte)value;
            return res;
        }

        /// <summary>
        /// Reads four little-endian bytes from pos and treats bit 7 of the last byte as a sign flag
        /// over a 31-bit magnitude, not as two's complement. So {0x05, 0, 0, 0x80} gives -5, and
        /// four 0xFF bytes give -2147483647 rather than the -1 that GetBytes wrote.
        /// </summary>
        public static int ToInt32(byte[] bloc, int pos)
        {
            if(bloc.Length < (4+pos))
            {
                throw new ArgumentOutOfRangeException("Utils.ToInt size error");
            }
            int result = bloc[pos];
            result += bloc[1+pos] << 8;
            result += bloc[2+pos] << 16;
            result += (bloc[3+pos] & 0x7F) << 24;
            if ((0x80 & bloc[3+pos]) != 0) { result *= -1; }
            return result;
        }
        /// <summary>
        /// Uses the same sign-and-magnitude layout over two bytes: {0x05, 0x80} gives -5 and {0x34,
        /// 0x12} gives 4660.
        /// </summary>
        public static int ToInt16(byte[] bloc, int pos)
        {
            if (bloc.Length < (2 + pos))
            {
                throw new ArgumentOutOfRangeException("Utils.ToInt16 size error");
            }
            short result = bloc[pos];
            result += (short)((bloc[1 + pos] & 0x7F) << 8);
            if ((0x80 & bloc[1+pos]) != 0) { result *= -1; }
            return result;

        }
        #endregion
        
        #region Time
        /// <summary>
        /// Keeps at most size leading characters, writes them in reverse order and pads the tail
        /// with spaces. "ABC" with size 5 gives C, B, A, space, space, and "ABCDEF" with size 4
        /// gives D, C, B, A. Each char keeps only its low byte.
        /// </summary>
        public static byte[] ToBytesReverseAndFill(string value, int size)
        {
            int valuSize = value.Length < size ? value.Length : size;  
            var results = new List<byte>(size);
            var tab = value.ToCharArray();
            for (int i = valuSize - 1; i >= 0; i--)
            {
                results.Add((byte)tab[i]);
            }
            for (int i = valuSize; i < size; i++)
            {
                results.Add((byte)' ');
            }
            return results.ToArray();
        }
        public static DateTime Now()
        {
            DateTime date = DateTime.Now;
            // When local time is in daylight saving and Configuration disables it, one hour is
            // subtracted to report standard time, so 14:00 summer time becomes 13:00.
            if(date.IsDaylightSavingTime() && !Configuration.UseDaylightSavingTime)
            {
                date = date.Subtract(new TimeSpan(1, 0, 0));
            }
            return date;
        }
        #endregion
        #region convert object to int or byte
        public static byte AsByte(object value)
        {
            // Truncates the AsUint result without checking, so 300 becomes 44; AsUshort likewise
            // turns 65536 into 0.
            return (byte)AsUint(value);
        }
        public static ushort AsUshort(object value)
        {
            return (ushort)AsUint(value);
        }

        #endregion
        /// <summary>
        /// Compares contents: two nulls are equal, while one null or differing lengths are not.
        /// </summary>
        public static bool Equals(byte[] val1, byte[] val2)
        {
            if (null == val1 && null == val2)
            {
                return true;
            }
            if (null == val1 || null == val2 || val1.Length != val2.Length)
            {
                return false;
            }
            int size = val1.Length;
            for (int i = 0; i < size; i++)
            {
                if (val1[i] != val2[i])
                {
                    return false;
                }
            }
            return true;
        }
        
        #region BCD conversions

        /// <summary>
        /// Decodes one byte as two digits with the tens in the high nibble, e.g. 0x47 gives 47. A
        /// nibble above 9 throws, with the whole buffer shown in hex.
        /// </summary>
        private static int FromBcdLoop(byte[] data, int pos)
        {
            byte tmp = (byte)((data[pos] >> 4) & 0x0F);
            if (tmp > 9)
            {
                throw new Exception(string.Format("BCD conversion Error [{0}]", Converter(data)));
            }
            byte res = tmp;
            tmp = (byte)(data[pos] & 0x0F);
            if (tmp > 9)
            {
                throw new Exception(string.Format("BCD conversion Error [{0}]", Converter(data)));
            }
            return (res * 10) + tmp;

        }
        /// <summary>
        /// Convert BCD to int find some code where this buffer with length 1
        /// </summary>
        public static int FromBcdToInt(byte buffer)
        {
            // With a single byte, a high nibble of 0xF marks a negative value, so 0xF5 gives -5
            // and 0x99 gives 99.
            return (int)FromBcdToLong(new[] {buffer}, 1);
        }

        public static int FromBcdToInt(byte[] buffer, int length)
        {
            // Narrows the long result without checking. Up to four bytes hold at most eight
            // digits, which always fit in an int.
            return (int) FromBcdToLong(buffer, length);
        }

        /// <summary>
        /// Copies the first length bytes so the caller's buffer is left unchanged, then reads them
        /// least significant byte first. A 0xF high nibble in the last byte marks a negative value
        /// and is cleared. For {0x34, 0xF2}, the loop gives 2, then 2 * 100 + 34 = 234, which is
        /// returned as -234.
        /// </summary>
        public static long FromBcdToLong(byte[] buffer, int length)
        {
            ulong result = 0;
            bool negativ = false;
            var data = new byte[length];
            Array.Copy(buffer, 0, data, 0, length);
            if ((byte)(data[length - 1] & 0xF0) == 0xF0)
            {
                negativ = true;
                data[length - 1] &= 0x0F;
            }
            for (int i = length - 1; i >= 0; i--)
            {
                result *= 100;
                result += (uint)FromBcdLoop(data, i);
            }
            return negativ ? -1 * (long)result : (long)result;
        }

        /// <summary>
        /// Writes two decimal digits per byte, least significant first, matching FromBcdToLong:
        /// 1234 with length 3 gives {0x34, 0x12, 0x00}. Digits beyond 2 * length are dropped, so
        /// 12345 with length 2 gives {0x45, 0x23}, and no sign nibble is ever written.
        /// </summary>
        public static byte[] FromIntToBcd(object value, int lenght)
        {
            ulong val;
            if (value is ulong)
            { 
                var signU = (ulong)value;
                val = signU;
            } 
            else if (value is long)
            {
                var sign = (long)value;
                val = (ulong)sign;
            }
            else if (value is uint)
            {
                var signU = (uint)value;
                val = signU;
            }
            else
            {
                val = (ulong)Utils.AsInt(value);
            }

            // Convert the BCD value
            var data = new Byte[lenght];
            for (int i = 0; i < lenght; i++)
            {
                data[i] = (byte)((val % 10) | ((val % 100) / 10) << 4);
                val /= 100;
            }
            return data;
        }
        #endregion
    }
}
