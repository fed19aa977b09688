/*
 * Delegate that returns the current IServiceLocator.
 */
namespace CrossPlatform.ServiceLocation
{
    public delegate IServiceLocator ServiceLocatorProvider();
}
