using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using Splat;

namespace Syrora.SoundStudio.Shell.Intrastructure {
    /// <summary>
    /// Lets Splat resolve and register services through an existing Autofac container.
    /// </summary>
    public sealed partial class AutofacDependencyResolver : IMutableDependencyResolver {
        private readonly IContainer container;

        public AutofacDependencyResolver(IContainer container) {
            this.container = container;
        }

        public void Dispose() { }

        public object GetService(Type serviceType, string contract = null) {
            try {
                // An empty or null contract means an unnamed registration; any other value
                // resolves the named one.
                return string.IsNullOrEmpty(contract) ? container.Resolve(serviceType) : container.ResolveNamed(contract, serviceType);
            } catch (DependencyResolutionException) {
            	// Resolution failures fall back to what was registered after the build, else null, as Splat callers expect.
            	return registeredAfterBuild.GetService(serviceType, contract);
            }
        }

        public IEnumerable<object> GetServices(Type serviceType, string contract = null) {
            try {
                var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
                // Resolving IEnumerable of the type returns every registration, or an empty list
                // when there are none.
                return (string.IsNullOrEmpty(contract) ? (IEnumerable) container.Resolve(enumerableType) : (IEnumerable) container.ResolveNamed(contract, enumerableType)).Cast<object>()
                    .Concat(registeredAfterBuild.GetServices(serviceType, contract) ?? Enumerable.Empty<object>());
            } catch (DependencyResolutionException) {
                return null;
            }
        }

        public void Register(Func<object> factory, Type serviceType, string contract = null) {
            // The built container cannot take new registrations, so they are kept beside it; later
            // registrations of a type win for single resolves.
            registeredAfterBuild.Register(factory, serviceType, contract);
        }

        public IDisposable ServiceRegistrationCallback(Type serviceType, string contract, Action<IDisposable> callback) {
            // Registration callbacks are not supported here; calling this always throws.
            throw new InvalidOperationException();
        }
    }
}
