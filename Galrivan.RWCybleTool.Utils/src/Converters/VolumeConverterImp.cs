/*
 * Converts between the raw pulse counts of a volume index and displayed volumes, for pulse
 * settings 0 to Max, using the tables that a PulseValueFormat builds. Convert divides a raw index
 * by 10^(offset - pulse), and Format truncates the result to that setting's number of decimals.
 * VolumeInPulse and ConvertBack reverse this into an integer count. PulseValueFromVolume infers
 * the setting from how many decimals a typed value has. The string overloads parse in the current
 * culture and return an empty string when parsing fails.
 */
using System;
using System.Globalization;
using System.Linq;
using Galrivan.RWCybleTool.Utils;

// ReSharper disable once CheckNamespace
namespace Galrivan.RWCybleTool.Utils.Converters
{
    public class VolumeConverterImp : IVolumeConverter
    {
        private readonly int offset;
        private readonly int pulseValueMax;
        private readonly string[] pulseWeights;
        private readonly string[] pulseWeightsLitres;
        private readonly int[] pulseFormats;

        /// <summary>
        /// Returns the internal array itself, so edits made by a caller alter the output of
        /// Description.
        /// </summary>
        public string[] ListPulseWeight()
        {
            return pulseWeights;
        }

        public string[] ListPulseWeightlitre()
        {
            return pulseWeightsLitres;
        }

        /// <summary>
        /// Example with offset 7 in a dot culture: setting 0 gives "0.0000001 - 0.0001 l/p".
        /// Settings outside the table give an empty string.
        /// </summary>
        public string Description(object value)
        {
            int pulse = System.Convert.ToInt32(value);

            if (pulse < 0 || pulse >= pulseWeights.Length)
                return string.Empty;

            return string.Format("{0} - {1} l/p", pulseWeights[pulse], pulseWeightsLitres[pulse]);
        }

        /// <summary>
        /// The offset exponent copied from the format: 7 for the 1 m3 format and 6 for the 10 m3
        /// format.
        /// </summary>
        public int ComputeOffset
        {
            get
            {
                return offset;
            }
        }

        public int MaxPulseValue
        {
            get
            {
                return pulseValueMax;
            }
        }

        internal VolumeConverterImp(PulseValueFormat format)
        {
            offset = format.Offset;
            int nbFormat = format.Max + 1;  // volume pulse can take 0 to 7
            pulseWeights = new string[nbFormat];
            pulseWeightsLitres = new string[nbFormat];
            pulseFormats = new int[nbFormat];
            // The format fills the three arrays in place, and their length fixes MaxPulseValue at
            // the format's Max.
            format.InitPulseValueFormat(pulseFormats, pulseWeights, pulseWeightsLitres);
            pulseValueMax = pulseWeights.Length - 1;
        }

        public string Format(string value, int pulse)
        {
            if (String.IsNullOrEmpty(value)) return String.Empty;
            try
            {
                double d = Double.Parse(value);
                return Format(d, pulse);
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Truncates toward negative infinity instead of rounding, keeping pulseFormats[pulse]
        /// decimals. Example with offset 7 and setting 5: two decimals are kept, so 1.23456789
        /// becomes 1.23.
        /// </summary>
        public string Format(double value, int pulse)
        {
            decimal d = (decimal)value;
            if (pulse < 0 || pulse > MaxPulseValue)
                return string.Empty;

            decimal truncated = System.Math.Floor(d * (decimal)Math.Pow(10, pulseFormats[pulse]));
            truncated = truncated * (decimal)Math.Pow(10,  0 - pulseFormats[pulse]);

            return truncated.ToString(CultureInfo.CurrentCulture);    // do not use TuneOutput, formatting wired output
        }

        public string Convert(string value, int pulse)
        {
            if (String.IsNullOrEmpty(value)) return String.Empty;
            try
            {
                double d = Double.Parse(value);
                return Convert(d, pulse);
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        //[x10^offset]/10pulse
        public string Convert(double index, int pulse)
        {
            // Example with offset 7 and setting 4: an index of 123456 is divided by 10^3 to give
            // 123.456, and Format keeps its 3 decimals.
            index = (index) / Math.Pow(10, (offset - pulse));
            return Format(index, pulse);
        }

        public string ConvertBack(string value, int pulse)
        {
            if (String.IsNullOrEmpty(value)) return String.Empty;
            try
            {
                decimal d = Decimal.Parse(value);
                return ConvertBack((double)d, pulse);
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        // this function return the volIndex with n Zero, pulse indicate n
        public int VolumeInPulse(double volIndex, int pulse)
        {
            // Inverse of Convert. Example with offset 7 and setting 4: 123.456 times 10^3
            // truncates to 123456. Settings outside 0 to 7 return 0.
            if (pulse < 0 || pulse > 7)
                return 0;

            return (int)Math.Truncate((decimal)volIndex * (decimal)Math.Pow(10, offset - pulse));
        }

        // this function return the volIndex with n Zero, pulse indicate n
        public string ConvertBack(double volIndex, int pulse)
        {
            if (pulse < 0 || pulse > 7)
                return String.Empty;
           
            return VolumeInPulse(volIndex, pulse).ToString(CultureInfo.InvariantCulture);
        }
    
        public int PulseValueFromVolume(string value)
        {
            /*
             *   start=7 (10m3 index unit -> decimal.DecimalSeparator[0] index 7)
                    0<value<10          start----> returns 7
                    10<=value<100       start-1--> returns 6
                    100<=value<1000     start-2--> returns 5
                    ...   
                    value > 10e7+1      7-7------> returns -0  (please note that more digits than 7 are devised)
            */
            // first : find the ComputeOffsetal pulse without taking value into account:  7?0?6?5?4?3?2?1
            string sep = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

            // A value with no separator is a whole number, which maps to the setting whose format
            // keeps zero decimals, the one equal to offset.
            if (!value.Contains(sep)) return offset;
            
            int len = value.Length;
            int i = 0;
            for (; i < len; ++i)
            {
                if (value[len - 1 - i] == sep[0])
                    break;
            }
            // Counts the characters after the last separator. Example with offset 7: "12.345" has
            // 3 of them, which gives setting 4, whose format keeps 3 decimals.
            int pulse = offset - i;
            // Valid results lie in [0, Offset]. Too many decimals throws instead of
            // returning a pulse.
            if (pulse < 0 
                || pulse > pulseFormats[0])
                  throw new IndexOutOfRangeException("PulseValueFromVolume : " + pulse.ToString() + " out of valid pulse");
            return pulse;
        }
    }
}
