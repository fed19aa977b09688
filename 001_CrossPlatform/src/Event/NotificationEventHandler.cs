/*
 * Signature of handlers for notification events.
 */
using CrossPlatform.ViewModel;

namespace CrossPlatform.Event
{
    public delegate void NotificationEventHandler(object sender, NotificationEventArgs e);
}
