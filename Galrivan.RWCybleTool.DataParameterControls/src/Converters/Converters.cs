/*
 * Multi-value and single-value binding converters for animation sizes. Each can be used inline in
 * XAML as a markup extension, because ProvideValue returns the converter itself. Inputs go through
 * ToString and double.Parse in the current culture. Only FormatException is caught, and a value
 * that fails to parse, plus any value after it, stays 0. None of them supports converting back.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    #region ConverterAnimation1

    /// <summary>
    /// Returns x * (yOrg - yNew) from up to three values. No values or one value give 0; two values
    /// give x * yOrg. Example: 2, 10, 4 gives 2 * (10 - 4) = 12; if the third fails to parse, the
    /// result is 2 * (10 - 0) = 20.
    /// </summary>
    public class ConverterAnimation1 : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double x = 0;
            double yOrg = 0;
            double yNew = 0;

            if (values.Length == 0)
            {
                return 0d;
            }

            try
            {
                x = double.Parse(values[0].ToString());
                if (values.Length <= 1)
                {
                    return 0d;
                }

                yOrg = double.Parse(values[1].ToString());

                if (values.Length <= 2)
                {
                    return x * yOrg;
                }
                
                yNew = double.Parse(values[2].ToString());
            }
            catch (FormatException)
            {
            }

            return x * (yOrg - yNew);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    #endregion

    #region ConverterAnimation2

    /// <summary>
    /// Returns size minus border; with one value, size itself; with none, 0. Example: 100 and 4
    /// give 96.
    /// </summary>
    public class ConverterAnimation2 : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double size = 0;
            double border = 0;

            if (values.Length == 0)
            {
                return 0d;
            }

            try
            {
                size = double.Parse(values[0].ToString());
                if (values.Length <= 1)
                {
                    return size;
                }

                border = double.Parse(values[1].ToString());
            }
            catch (FormatException)
            {
            }

            return (size - border);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    #endregion

    #region ConverterAnimation3
    /// <summary>
    /// Returns the value minus 20; null, or text that does not parse, gives -20. Example: 120 gives
    /// 100.
    /// </summary>
    public class ConverterAnimation3 : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double size = 0;

            if (value == null)
            {
                return -20d;
            }

            try
            {
                size = double.Parse(value.ToString());
            }
            catch (FormatException)
            {
            }

            return (size - 20);
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
    #endregion
}
