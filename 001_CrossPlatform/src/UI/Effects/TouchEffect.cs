/*
 * Shared side of a routing effect resolved by the name "CrossPlatform.TouchEffect"; OnTouchAction
 * raises TouchAction for subscribers, and Capture is a settable flag.
 */
using Xamarin.Forms;

namespace CrossPlatform.UI.Effects
{
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("CrossPlatform.TouchEffect")
        {
        }

        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
