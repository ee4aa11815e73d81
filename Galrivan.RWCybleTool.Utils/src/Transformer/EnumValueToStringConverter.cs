/*
 * WPF value converter that shows an enum value as its Enum<T>.Description text and maps text back
 * through Enum<T>.Parse. Null passes through unchanged in both directions, and input of any other
 * type fails its cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class EnumValueToStringConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : Enum<T>.Description((T) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : Enum<T>.Parse((string) value);
        }
    }
}
