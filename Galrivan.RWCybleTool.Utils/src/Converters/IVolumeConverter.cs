using System;

namespace Galrivan.RWCybleTool.Utils.Converters
{
    /// <summary>
    /// Converts between volume text, index values and pulse counts for a given pulse weight.
    /// </summary>
    public interface IVolumeConverter : IConverter
    {
        int ComputeOffset { get; }
        int MaxPulseValue { get; }

        /// <summary>
        /// Two lists are given, one for cubic metres and one with litre labels; pick the one
        /// matching the volume unit.
        /// </summary>
        String[] ListPulseWeight();
        String[] ListPulseWeightlitre();

        /// <summary>
        /// Format a volume value acording to the pulse weight.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="pulse">Pulse weight.</param>
        /// <returns>The value formated.</returns>
        String Format(String value, int pulse);

        string Format(double value, int pulse);

        String Convert(String value, int pulse);

        string Convert(Double index, int pulse);

        /// <summary>
        /// Convert and ConvertBack should round-trip for the same pulse weight.
        /// </summary>
        String ConvertBack(String value, int pulse);

        string ConvertBack(Double volIndex, int pulse);

        /// <summary>
        /// Returns an int, so very large volumes at small pulse weights may not fit.
        /// </summary>
        int VolumeInPulse(Double volIndex, int pulse);

        int PulseValueFromVolume(String value);
    }
}
