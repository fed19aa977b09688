/*
 * Holds a centre point and a radius as plain settable properties with no behaviour of its own.
 */
using Xamarin.Forms;

namespace CrossPlatform.Shapes
{
    public class Circle
    {
        public Circle()
        {
        }

        public Point Center { get; set; }
        public double Radius { get; set; }
    }
}
