/*
 * Converts a bound boolean into one of two settable values of type T, and back into a boolean by
 * comparing with TrueValue; the subclasses fix T to bool and string.
 */
using System;
using System.Globalization;

using Xamarin.Forms;


namespace CrossPlatform.UI.Converters
{
    public class BoolToValueConverter<T> : IValueConverter
    {
        public T FalseValue { get; set; }
        public T TrueValue { get; set; }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // A null source is treated as false.
            if (null == value)
                return FalseValue;

            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Null or anything unequal to TrueValue gives false; with TrueValue "Yes", "Yes" gives
            // true and "No" gives false.
            return (null != value) ? value.Equals(TrueValue) : false;
        }
    }

    public class BoolToBoolConverter : BoolToValueConverter<Boolean>
    {}

    public class BoolToStringConverter : BoolToValueConverter<String>
    {}
}
