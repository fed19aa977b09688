/*
 * Signature of handlers that receive a ServiceEvent from a sender.
 */
namespace CrossPlatform.Services
{
    public delegate void EventDelegate(object sender, ServiceEvent sEvent);
}
