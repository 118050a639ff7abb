// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>The running application: its service registry, usable without a boot call.</summary>
    public class ZoneApplication
    {
        public static ZoneApplication Current { get; } = new ZoneApplication();

        public ServiceRegistry Services { get; } = new ServiceRegistry();
    }

    /// <summary>Services by interface: each registered once, created at registration or, when lazy, on first use.</summary>
    public class ServiceRegistry
    {
        private readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public void RegisterService<TInterface, TService>(bool lazy)
            where TService : TInterface, new()
        {
            Lazy<object> service = new Lazy<object>(() => new TService());
            if (!lazy)
            {
                _ = service.Value;
            }

            lock (_services)
            {
                _services[typeof(TInterface)] = service;
            }
        }

        public T Locate<T>()
        {
            lock (_services)
            {
                if (!_services.TryGetValue(typeof(T), out Lazy<object> service))
                {
                    throw new InvalidOperationException("Service '" + typeof(T).Name + "' is not registered.");
                }

                return (T)service.Value;
            }
        }

        public void Remove<T>()
        {
            Lazy<object> service;
            lock (_services)
            {
                if (!_services.Remove(typeof(T), out service))
                {
                    return;
                }
            }

            if (service.IsValueCreated && service.Value is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
