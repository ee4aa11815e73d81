using Galrivan.RWCybleTool.Utils.Transformer;

// ReSharper disable once CheckNamespace
namespace Galrivan.RWCybleTool.Utils.Converters
{
    /// <summary>
    ///   Class which handles the convertion of back
    ///   and forth triggered alarms in the wired interface for
    ///   a Cyble FH21.
    /// </summary>
    // the wired alarms convertor depends on the pulse format and the pulse numbers values
    // when modified tune also  VolumeConverter
    public class WiredAlarmsConverter : IntegerTransformer
    {
        /// <summary>
        /// Values handled here are 2 bytes long.
        /// </summary>
        public WiredAlarmsConverter()
            : base(2)
        {
        }

        /// <summary>
        ///   Specialisation of the Data transformation.
        /// </summary>
        /// <remarks>
        ///   Just return a constant expression as there is no alarm
        ///   registry in a FH21 module.
        /// </remarks>
        /// <param name="data">ignored</param>
        /// <returns>always return an empty string</returns>
        public override object TransformData(byte[] data)
        {
            return string.Empty;
        }

        /// <summary>
        ///   The Cyble module stores alarms in a hex 2 bytes format.
        ///   to reset all the alarms, write 0xFF00 value in the alarm registry.
        ///   Other value are ignored
        /// </summary>
        public override byte[] TransformValue(object value)
        {
            // Strings go through BoolToString, so their text decides reset.
            if (value is string)
                return TransformValue((string)value);

            // Only a boolean true resets. false, null and other types give the no-reset bytes.
            if (value is bool && (bool)value)
                return DataReset();
            return DataNotReset();
        }

        /// <summary>
        /// Transform Value
        /// </summary>
        /// <param name="value">value to transform</param>
        /// <returns>Transformed Value</returns>
        public override byte[] TransformValue(string value)
        {
            if (!BoolToString.Convert(value))
                return DataNotReset();
            return DataReset();
        }

        private byte[] DataReset()
        {
            // Writing 0xFF00 to the alarm registry clears every alarm.
            return new byte[] { 0xff, 0x00 };
        }

        private byte[] DataNotReset()
        {
            // An all-zero value asks for no reset. This method returns a new array on each call.
            return new byte[2] { 0, 0 };
        }
    }
}
