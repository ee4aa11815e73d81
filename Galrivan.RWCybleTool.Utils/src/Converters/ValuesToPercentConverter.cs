namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Multivalue Converter
    /// </summary>
    public class ValuesToPercentConverter : IMultiValueConverter
    {
        /// <summary>
        /// To know the targeted type for the result
        /// </summary>
        private Type targetType;

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="values">values </param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>result as int or double</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2 || values.Length > 2)
            {
                return string.Empty;
            }

            // Returns 0 here but string.Empty above for a wrong count, so the result type differs
            // by path.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return 0;
            }

            // targeted type for the result
            this.targetType = targetType;

            // Only the first value's type picks the path; the double path converts the second value
            // to double too.
            if (values[0] is double)
            {
                return this.ConvertDouble(values);
            }

            return this.Convert(values);
        }

        /// <summary>
        /// Convert (not implemented)
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetTypes">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>an array of values</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Convert with int
        /// </summary>
        /// <param name="values">values</param>
        /// <returns>new value</returns>
        private object Convert(object[] values)
        {
            int one = int.Parse(values[0].ToString());
            int two = int.Parse(values[1].ToString());
            // Integer division truncates, for example 1 of 3 gives 33. A zero total gives 0
            // percent. one*100 can overflow for large values.
            int res = two == 0 ? 0 // avoid exception
                               : (one * 100) / two;

            return this.TargetType(res);
        }

        /// <summary>
        /// Convert with double
        /// </summary>
        /// <param name="values">values</param>
        /// <returns>new value</returns>
        private object ConvertDouble(object[] values)
        {
            double one = (double)values[0];
            double two = System.Convert.ToDouble(values[1]);
            // A divisor near zero gives 0 instead of infinity.
            double res = Math.Abs(two) < double.Epsilon ? 0d // avoid exception
                                                        : (one * 100d) / two;

            return this.TargetType(res);
        }

        /// <summary>
        /// Target type result
        /// </summary>
        /// <param name="result">value</param>
        /// <returns>result with target type</returns>
        private object TargetType(int result)
        {
            if (typeof(double) == this.targetType)
            {
                return (double)result;
            }

            if (typeof(string) == this.targetType)
            {
                return result.ToString();
            }

            return result;
        }

        /// <summary>
        /// Target type result
        /// </summary>
        /// <param name="result">value</param>
        /// <returns>result with target type</returns>
        private object TargetType(double result)
        {
            if (typeof(int) == this.targetType)
            {
                // A cast to int truncates, for example 66.7 becomes 66.
                return (int)result;
            }

            if (typeof(string) == this.targetType)
            {
                return result.ToString();
            }

            return result;
        }

    }// End of class ValuesToPercentConverter
}// End of namespace Galrivan.RWCybleTool.Utils.Converters
