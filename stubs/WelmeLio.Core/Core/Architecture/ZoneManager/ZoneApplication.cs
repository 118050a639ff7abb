// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>The running application: the outermost zone, holding the service registry; usable without a boot call.</summary>
    public class ZoneApplication : ZoneBase
    {
        private ZoneApplication() : base(null)
        {
        }

        public static ZoneApplication Current { get; } = new ZoneApplication();

        public ServiceRegistry Services { get; } = new ServiceRegistry();
    }

    /// <summary>Services by interface: each registered once, created at registration or, when lazy, on first use.</summary>
    public class ServiceRegistry
    {
        private readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();
        private readonly Dictionary<Type, Type> _implementations = new Dictionary<Type, Type>();
        private readonly List<Type> _order = new List<Type>();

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
                if (!_services.ContainsKey(typeof(TInterface)))
                {
                    _order.Add(typeof(TInterface));
                }

                _services[typeof(TInterface)] = service;
                _implementations[typeof(TInterface)] = typeof(TService);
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

        /// <summary>The service registered as T, or default when there is none.</summary>
        public T TryLocate<T>()
        {
            lock (_services)
            {
                if (!_services.TryGetValue(typeof(T), out Lazy<object> service))
                {
                    return default;
                }

                return (T)service.Value;
            }
        }

        /// <summary>
        /// The service registered as T or, failing that, the first registered (in registration order) whose
        /// implementation is a T; null when there is none.
        /// </summary>
        public T FindFirst<T>()
            where T : class
        {
            Lazy<object> service = null;
            lock (_services)
            {
                if (!_services.TryGetValue(typeof(T), out service))
                {
                    foreach (Type typeKey in _order)
                    {
                        if (typeof(T).IsAssignableFrom(_implementations[typeKey]))
                        {
                            service = _services[typeKey];
                            break;
                        }
                    }
                }
            }

            return service?.Value as T;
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

                _implementations.Remove(typeof(T));
                _order.Remove(typeof(T));
            }

            if (service.IsValueCreated && service.Value is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
