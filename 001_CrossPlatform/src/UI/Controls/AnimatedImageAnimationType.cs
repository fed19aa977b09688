/*
 * Animation choices for an animated image: none, scale or Y-axis rotation.
 */
using Xamarin.Forms;

namespace CrossPlatform.UI.Controls
{
    public enum AnimatedImageAnimationType
    {
        AnimationNone,
        AnimationScale,
        AnimationRotateY,
    }
}
