/*
 * Picks an image file name for a row from an activity's ApiActivityType, for use as a one-way
 * binding converter. Each of the four known types maps to its own png file, while None, Unknown or
 * any other value give null so no image is shown.
 */
using quizjefit.braromex.Models.Api;
using Xamarin.Forms;

namespace QuizJeFit.Converter
{
    class ActivityTypeImageConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No null check comes first, so a null value throws on this unboxing cast instead of
            // reaching the default branch.
            switch((ApiActivityType)value)
            {
                case ApiActivityType.ActivityWithExercises:
                    return "puzzle.png";
                case ApiActivityType.OrganisedWalkingActivity:
                    return "walking.png";
                case ApiActivityType.OrganisedBikingActivity:
                    return "biking.png";
                case ApiActivityType.FollowRouteActivity:
                    return "route.png";
                default:
                    return null; // do not show an image
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
