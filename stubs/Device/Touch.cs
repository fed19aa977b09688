/*
 * Device stand-in for the phone/platform project: the platform side of CrossPlatform's TouchEffect.
 * A finger on a view with the effect reaches the effect as Pressed, then Released.
 */
using System.Linq;
using CrossPlatform.UI.Effects;
using Xamarin.Forms;

namespace Device
{
    public static class Touch
    {
        public static TouchEffect EffectOf(Element element)
        {
            return (element as VisualElement)?.Effects.OfType<TouchEffect>().FirstOrDefault();
        }

        public static void Tap(Element element)
        {
            var effect = EffectOf(element);
            var point = new Point(1, 1);
            effect.OnTouchAction(element, new TouchActionEventArgs(1, TouchActionType.Pressed, point, true));
            effect.OnTouchAction(element, new TouchActionEventArgs(1, TouchActionType.Released, point, false));
        }
    }
}
