// Stand-in for Splat.DryIoc (not served): Splat's resolver answering from a DryIoc container, so Splat/ReactiveUI and the app share its registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using DryIoc;

namespace Splat.DryIoc
{
    /// <summary>
    /// Splat registrations without a contract go into the container (a single resolve takes the last one, as in Splat);
    /// registrations under a contract are kept beside it, per service type and contract.
    /// </summary>
    public class DryIocDependencyResolver : IDependencyResolver
    {
        private readonly IContainer _container;
        private readonly Dictionary<(Type, string), List<Func<object>>> _contracts = new();
        private readonly Dictionary<(Type, string), List<Action<IDisposable>>> _callbacks = new();

        public DryIocDependencyResolver(IContainer container = null)
        {
            _container = container ?? new Container();
        }

        public virtual object GetService(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            if (!string.IsNullOrEmpty(contract))
            {
                lock (_contracts)
                    return _contracts.TryGetValue((serviceType, contract), out var factories) && factories.Count > 0 ? factories[^1]() : null;
            }
            return _container.IsRegistered(serviceType) ? _container.Resolve(serviceType, IfUnresolved.ReturnDefault) : null;
        }

        public virtual IEnumerable<object> GetServices(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            if (!string.IsNullOrEmpty(contract))
            {
                lock (_contracts)
                    return _contracts.TryGetValue((serviceType, contract), out var factories) ? factories.Select(f => f()).ToList() : new List<object>();
            }
            return _container.IsRegistered(serviceType) ? _container.ResolveMany(serviceType).ToList() : new List<object>();
        }

        public virtual bool HasRegistration(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            if (!string.IsNullOrEmpty(contract))
            {
                lock (_contracts)
                    return _contracts.TryGetValue((serviceType, contract), out var factories) && factories.Count > 0;
            }
            return _container.IsRegistered(serviceType);
        }

        public virtual void Register(Func<object> factory, Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            if (!string.IsNullOrEmpty(contract))
            {
                lock (_contracts)
                {
                    if (!_contracts.TryGetValue((serviceType, contract), out var factories))
                        _contracts[(serviceType, contract)] = factories = new List<Func<object>>();
                    factories.Add(factory);
                }
            }
            else
            {
                _container.RegisterDelegate(serviceType, _ => factory(), Reuse.Transient);
            }
            NotifyRegistered(serviceType, contract ?? string.Empty);
        }

        /// <summary>
        /// Splat's own default resolver drops only the most recent registration for the type and
        /// contract in UnregisterCurrent, but this stub drops all of them, the same as
        /// UnregisterAll.
        /// </summary>
        public virtual void UnregisterCurrent(Type serviceType, string contract = null) => UnregisterAll(serviceType, contract);

        public virtual void UnregisterAll(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            if (!string.IsNullOrEmpty(contract))
            {
                lock (_contracts)
                    _contracts.Remove((serviceType, contract));
                return;
            }
            _container.Unregister(serviceType, null, FactoryType.Service, null);
        }

        /// <summary>Calls back on every later registration of the service (until the returned handle is disposed).</summary>
        public virtual IDisposable ServiceRegistrationCallback(Type serviceType, string contract, Action<IDisposable> callback)
        {
            var key = (serviceType, contract ?? string.Empty);
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(key, out var callbacks))
                    _callbacks[key] = callbacks = new List<Action<IDisposable>>();
                callbacks.Add(callback);
            }
            return new ActionDisposable(() =>
            {
                lock (_callbacks)
                    _callbacks[key].Remove(callback);
            });
        }

        public void Dispose()
        {
            _container.Dispose();
            GC.SuppressFinalize(this);
        }

        private void NotifyRegistered(Type serviceType, string contract)
        {
            List<Action<IDisposable>> callbacks;
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue((serviceType, contract), out var registered))
                    return;
                callbacks = registered.ToList();
            }
            foreach (var callback in callbacks)
            {
                var disposable = new BooleanDisposable();
                callback(disposable);
                if (disposable.IsDisposed)
                    lock (_callbacks)
                        _callbacks[(serviceType, contract)].Remove(callback);
            }
        }

        private sealed class ActionDisposable(Action dispose) : IDisposable
        {
            public void Dispose() => dispose();
        }

        private sealed class BooleanDisposable : IDisposable
        {
            public bool IsDisposed { get; private set; }

            public void Dispose() => IsDisposed = true;
        }
    }
}
