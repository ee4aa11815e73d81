namespace Galrivan.RWCybleTool.Utils.Converters
{
    /// <summary>
    /// Class MediumConverter
    /// </summary>
    public static class MediumConverter
    {
        /// <summary>
        /// Variable for conversion
        /// </summary>
        private static MediumConverterImp mediumConverter;

        /// <summary>
        /// Converter for medium
        /// </summary>
        /// <returns>IMediumConverter interface</returns>
        public static IMediumConverter Converter()
        {
            // Returns a new instance on every call.
            mediumConverter = new MediumConverterImp();
            return mediumConverter;
        }
    }
}
