/*
 * Produces a 1-based position number for a ListView row: the row item comes in as the value and
 * the ListView itself as the converter parameter, and without a parameter the result is 0.
 */
using Xamarin.Forms;
using System.Linq;

namespace QuizJeFit.Converter
{
    class ListViewItemToIndexConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value is the item of the ListView
            // parameter is the ListView itself passed by reference
            if (parameter != null)
            {
                ListView lv = (ListView)parameter;
                // Example: the third item has IndexOf 2, plus 1 gives 3; an item not in the source
                // gives -1 + 1 = 0, and duplicate items all get the first match's number.
                int listIndex = lv.ItemsSource.Cast<object>().ToList().IndexOf(value) + 1; // start with 1
                return (listIndex);
            }
            else
            {
                return 0;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
