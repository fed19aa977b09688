/*
 * Maps a numeric description style code to a font size for Xamarin.Forms bindings: 1 gives 18, 2
 * gives 15, 3 gives 13, and null or any other code gives 12. Conversion runs one way only, since
 * ConvertBack throws.
 */
using Xamarin.Forms;

namespace QuizJeFit.Converter
{
    class ActivityDescriptionFontSizeConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The unboxing cast needs a boxed int; a value of any other type throws here
                // instead of falling back to 12.
                switch ((int)value)
                {
                    case 1:
                        return 18; // title 
                    case 2:
                        return 15; // subtitle
                    case 3:
                        return 13; // normal text 
                    default:
                        return 12;
                }
            }

            return 12;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
