/*
 * Turns the arguments of a selection-changed event into the newly selected item, so a binding
 * receives the item itself; converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CrossPlatform.UI.Converters
{
    public class SelectedItemEventArgsToSelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as SelectedItemChangedEventArgs).SelectedItem;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
