namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Converter for compare values in to color
    /// </summary>
    public class CompareValuesToColor : IMultiValueConverter
    {
        /// <summary>
        /// Convert using Color.
        /// </summary>
        /// <param name="values">Value used for big and small.</param>
        /// <param name="targetType">Type target.</param>
        /// <param name="parameter">Color parameter (SolidColorBrush).</param>
        /// <param name="culture">One culture.</param>
        /// <returns>The value converted.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two values are required.
            if (values.Length < 2 || values.Length > 2)
            {
                throw new ArgumentOutOfRangeException("values");
            }

            // colors
            SolidColorBrush[] colors = parameter as SolidColorBrush[];
            // The parameter must be an array of two brushes: index 0 for in range, 1 for over.
            if (colors == null || colors.Length != 2)
            {
                throw new ArgumentOutOfRangeException("parameter");
            }

            // While a binding is unset, the in-range colour is shown.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return colors[0];
            }

            // < => OK
            // > => KO
            return (Utils.AsDouble(values[0]) <= Utils.AsDouble(values[1])) ? colors[0] : colors[1];
        }

        /// <summary>
        /// Convert using Color.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetTypes">Types array.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">One culture.</param>
        /// <returns>An array of values.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }// End of class CompareValuesToColor
}// End of namespace Galrivan.RWCybleTool.Utils.Converters
