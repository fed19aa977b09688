/*
 * Holds a process-wide delegate that yields the current IServiceLocator. Current invokes that
 * delegate on every access and throws InvalidOperationException until SetLocatorProvider has
 * supplied one.
 */
using System;

namespace CrossPlatform.ServiceLocation
{
    public static class ServiceLocator
    {
        const string ServiceLocationProviderNotSetMessage = ">Message shown if ServiceLocator.Current called before ServiceLocationProvider is set.";
        static ServiceLocatorProvider currentProvider;

        public static bool IsLocationProviderSet
        {
            get { return currentProvider != null; }
        }

        public static IServiceLocator Current
        {
            get
            {
                if (!IsLocationProviderSet)
                    throw new InvalidOperationException(ServiceLocationProviderNotSetMessage);
                // Invoked on each access, so the provider decides whether the same locator is
                // returned each time.
                return currentProvider();
            }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            // Passing null makes IsLocationProviderSet false again.
            currentProvider = newProvider;
        }
    }
}
