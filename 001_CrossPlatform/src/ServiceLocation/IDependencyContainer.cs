/*
 * Contract for registering types in a dependency container. Registrations are grouped between
 * StartUpdate, which returns an IDisposable, and EndUpdate. The generic Register requires the type
 * to derive from or implement the type it is registered as.
 */
using System;

namespace CrossPlatform.ServiceLocation
{
    public interface IDependencyContainer
    {
        void EndUpdate();

        void Register<TTypeToRegister, TInterfaceTypeToRegisterAs>() where TTypeToRegister : TInterfaceTypeToRegisterAs;

        void Register<TTypeToRegister>();

        void RegisterType(Type typeToRegister);

        IDisposable StartUpdate();
    }
}
