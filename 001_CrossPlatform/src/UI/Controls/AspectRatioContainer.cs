/*
 * Measures as a content view whose height is its offered width multiplied by AspectRatio, which
 * defaults to 1.0 and so gives a square.
 */
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public class AspectRatioContainer : ContentView
    {
        public static readonly BindableProperty AspectRatioProperty = BindableProperty.Create(
            propertyName: "AspectRatio",
            returnType: typeof(double),
            declaringType: typeof(AspectRatioContainer),
            defaultValue: 1.0);
        public double AspectRatio
        {
            get => (double)GetValue(AspectRatioProperty);
            set => SetValue(AspectRatioProperty, value);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Only the width constraint is used. For example, a width of 300 with AspectRatio 0.5
            // requests 300 by 150, whatever the height constraint is.
            return new SizeRequest(new Size(widthConstraint, widthConstraint * AspectRatio));
        }
    }
}
