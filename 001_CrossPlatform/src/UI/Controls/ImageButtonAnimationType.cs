/*
 * Animation choices for an image button: none or scale.
 */
using CrossPlatform.UI.Effects;
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public enum ImageButtonAnimationType
    {
        AnimationNone,
        AnimationScale,
    }
}
