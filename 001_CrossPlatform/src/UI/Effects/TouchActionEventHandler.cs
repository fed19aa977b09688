/*
 * Handler signature for touch events and the touch phases they report, from entering through
 * cancelling.
 */
namespace CrossPlatform.UI.Effects
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
