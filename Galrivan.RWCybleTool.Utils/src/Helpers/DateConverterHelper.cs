using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Display;
using Galrivan.RWCybleTool.Utils.Transformer;

namespace Galrivan.RWCybleTool.Utils.Helpers
{
    public class DateConverterHelper
    {
        /// <summary>
        /// The converters are static and shared by every call; TransformData returns an object,
        /// hence the casts to DateTime below.
        /// </summary>
        private static readonly DateTypeFConverter dateFConverter = new DateTypeFConverter();
        private static readonly DateTypeGConverter dateGConverter = new DateTypeGConverter();
        private static readonly DateTypeIConverter dateIConverter = new DateTypeIConverter();

        public static DateTime ConvertDateTypeF(IList<byte> value)
        {
            return (DateTime) dateFConverter.TransformData(value.ToArray());
        }

        public static DateTime ConvertDateTypeG(IList<byte> value)
        {
            return (DateTime)dateGConverter.TransformData(value.ToArray());
        }

        public static byte[] ConvertBackTypeG(DateTime value)
        {
            return dateGConverter.TransformValue(value);
        }

        public static DateTime ConvertDateTypeH(byte[] value)
        {
            // Bytes 3 and 4 carry the day part, decoded as a type G date, and bytes 0 to 2 hold
            // seconds, minutes and hours, masked to 6, 6 and 5 bits, so at least five bytes are
            // required. For example, a value[0] of 0x7B masks to 0x3B, which adds 59 seconds.
            DateTime date = (DateTime)dateGConverter.TransformData(new byte[2] { value[3], value[4] });
            int second = (0x3F & value[0]);
            int minute = (0x3F & value[1]);
            int hour = (0x1F & value[2]);
            DateTime newdate = date.AddHours(hour);
            newdate = newdate.AddMinutes(minute);
            return newdate.AddSeconds(second);
        }

        public static DateTime ConvertDateTypeH(string value)
        {
            return DateTime.Parse(value);
        }

        public static byte[] ConvertBackTypeH(DateTime value)
        {
            // Writes the time fields unmasked, in the same order ConvertDateTypeH reads them,
            // followed by the type G bytes for the date.
            List<byte> result = new List<byte>(5) { (byte)value.Second, (byte)value.Minute, (byte)value.Hour };
            result.AddRange(dateGConverter.TransformValue(value));
            return result.ToArray();
        }

        public static DateTime ConvertDateTypeI(byte[] value)
        {
            return ConvertDateTypeH(value);
        }

        public static byte[] ConvertBackTypeI(DateTime value)
        {
            return dateIConverter.TransformValue(value);
        }

        public static DateTime GetDate(IProductProfile profile, string value)
        {
            // A null profile or a text-valued parameter means the value is plain date text; every
            // other value type is treated as Base64.
            if (profile == null || profile.ParameterValueType == ParameterValueType.Text)
            {
                return GetDateText(value);
            }

            byte[] data = Convert.FromBase64String(value);
            if (profile.DateType == DateType.TypeG)
            {
                return ConvertDateTypeG(data);
            }
            else if (profile.DateType == DateType.TypeH)
            {
                return ConvertDateTypeH(data);
            }
            else if (profile.DateType == DateType.TypeI)
            {
                return ConvertDateTypeI(data);
            }

            // Reached when the profile's DateType is none of G, H or I.
            throw new ArgumentOutOfRangeException("profile");
        }

        public static DateTime GetDateText(string value)
        {
            return DateTime.Parse(value);
        }

        public static string Base64DateFilter(IProductProfile profile, string value)
        {
            // Values that are not String64 are returned untouched.
            if (profile == null || profile.ParameterValueType != ParameterValueType.String64)
            {
                return value;
            }

            byte[] data = Convert.FromBase64String(value);
            byte[] result;
            switch (profile.DateType)
            {
                case DateType.TypeG:
                    result = ConvertBackTypeG(ConvertDateTypeG(data));
                    break;
                case DateType.TypeH:
                    result = ConvertBackTypeH(ConvertDateTypeH(data));
                    break;
                case DateType.TypeI:
                    result = ConvertBackTypeI(ConvertDateTypeI(data));
                    break;
                default:
                    // Unhandled date types produce an empty byte array, so the result is the
                    // Base64 form of no bytes.
                    result = new byte[] { };
                    break;
            }

            return Convert.ToBase64String(result);
        }
    }
}
