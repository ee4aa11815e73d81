/*
 * Builds the lookup tables for volume pulse settings. Each concrete format sets a maximum setting
 * and an offset. InitPulseValueFormat then fills, for settings 0 to Max, the number of decimals
 * plus the pulse weight as text, in cubic metres and in litres. The 1 m3 format uses offset 7 and
 * the 10 m3 format uses offset 6.
 */
using System.Globalization;


// ReSharper disable once CheckNamespace
namespace Galrivan.RWCybleTool.Utils.Converters
{
    /// <summary>
    ///   Definition of a VolumeConverter for format 1m3.
    /// </summary>
    public class PulseValueFormat1M3 : PulseValueFormat
    {
        internal PulseValueFormat1M3() : base(7, 0) { }
    }

    /// <summary>
    ///   Definition of a VolumeConverter for format 10m3.
    /// </summary>
    public class PulseValueFormat10M3 : PulseValueFormat
    {
        internal PulseValueFormat10M3() : base(7, -1) { }
    }
    /// <summary>
    ///   Pulse Value format abstract
    /// </summary>
    public abstract class PulseValueFormat
    {
        private readonly int max = 7;
        private string Separator { get; set; }
        internal int Max => max;
        internal int Offset { get; }
        public int PulseForReset => Max - Offset; // max pulse -> volume reset
        /// <summary>
        /// Offset is pmax plus poffset. So base(7, -1) gives Offset 6 and PulseForReset 1, while
        /// base(7, 0) gives Offset 7 and PulseForReset 0.
        /// </summary>
        protected PulseValueFormat(int pmax, int poffset = 0) { max = pmax; Offset = pmax + poffset; }

        /// <summary>
        /// Each of the three arrays needs at least Max + 1 slots. Example with Offset 7 in a
        /// culture whose separator is a dot: setting 0 gets 7 decimals, a weight of 0.0000001 and
        /// 0.0001 litres (the litre exponent is three higher). Setting 7 gets 0 decimals, a weight
        /// of 1 and 1000 litres.
        /// </summary>
        internal void InitPulseValueFormat(int[] pulseFormats, string[] pulseWeights, string[] pulseWeightsLitres)
        {
            Separator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            for (int i = 0; i <= max; i++)
                pulseFormats[i] = Offset - i;
            for (int i = 0; i <= max; i++)
                pulseWeights[i] = PulseWeight(i - Offset, Separator);
            for (int i = 0; i <= max; i++)
                pulseWeightsLitres[i] = PulseWeight(i - Offset + 3, Separator);
        }

        private string PulseFormat(int pos)
        {
            if (pos < 0) return "F00";
            return $"F0{pos}";
        }
        private string PulseWeight(int pos, string separator)
        {
            if (pos == 0)
                return "1";
            if (pos > 0) return PulseWeightPositive(pos);
            return PulseWeightNegative(-pos, separator);
        }
        private string PulseWeightPositive(int pos)
        {
            string zeros = new string('0', pos);
            return $"1{zeros}";
        }

        /// <summary>
        /// Here pos is at least 1, and pos - 1 zeros are written after the separator. For example,
        /// pos 3 yields 0.001 with a dot separator.
        /// </summary>
        private string PulseWeightNegative(int pos, string separator)
        {
            string zeros = new string('0', pos - 1);
            return $"0{separator}{zeros}1";
        }
    }
}
