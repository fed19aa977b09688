/*
 * Turns a numeric text style code into a Style looked up by key in the application's resources.
 * Codes 1, 2 and 4 pick the title, subtitle and italic styles; null, 3 and any other code keep the
 * plain text key set below as the default.
 */
using Xamarin.Forms;

namespace QuizJeFit.Converter
{
    class DescriptionStyleConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string resourceKey = "DescriptionStyleText";

            if (value != null)
            {
                switch ((int)value)
                {
                    case 1:
                        resourceKey = "DescriptionStyleTitle";
                        break;
                    case 2:
                        resourceKey = "DescriptionStyleSubTitle";
                        break;
                    case 4:
                        resourceKey = "DescriptionStyleTextItalic";
                        break;
                }
            }

            // Application.Current must be set and its Resources must hold each of the four keys,
            // because every code ends in this single lookup and cast.
            return (Style)Application.Current.Resources[resourceKey];
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
