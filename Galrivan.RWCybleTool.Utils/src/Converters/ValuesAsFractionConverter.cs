namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Multivalue Converter
    /// </summary>
    public class ValuesAsFractionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="values">values </param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>the results</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two values are required; any other count shows nothing instead of throwing.
            if (values.Length < 2 || values.Length > 2)
            {
                return string.Empty;
            }

            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            // parameter is a composite format with {0} and {1}, for example "{0}/{1}" gives
            // "3/10".
            return string.Format(parameter.ToString(), values[0], values[1]);
        }

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">value </param>
        /// <param name="targetTypes">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>the results</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }// End of class ValuesAsFractionConverter
}// End of namespace Galrivan.RWCybleTool.Utils.Converters
