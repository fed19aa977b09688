/*
 * Signature of handlers for access-token-granted events.
 */
using CrossPlatform.ViewModel;

namespace CrossPlatform.Event
{
    public delegate void AccessTokenGrantedEventHandler(object sender, AccessTokenGrantedEventArgs e);
}
