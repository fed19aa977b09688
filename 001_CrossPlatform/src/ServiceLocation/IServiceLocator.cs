/*
 * Contract for looking up services by type, optionally by a string key. Untyped and generic
 * overloads are offered, both for a single instance and for all instances of a type.
 */
using System;
using System.Collections.Generic;

namespace CrossPlatform.ServiceLocation
{
    public interface IServiceLocator
    {
        object GetInstance(Type serviceType);

        object GetInstance(Type serviceType, string key);

        IEnumerable<object> GetAllInstances(Type serviceType);

        TService GetInstance<TService>();

        TService GetInstance<TService>(string key);

        IEnumerable<TService> GetAllInstances<TService>();
    }
}
