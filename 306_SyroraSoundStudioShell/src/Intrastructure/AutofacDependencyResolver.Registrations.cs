using System;
using Autofac;
using Splat;

namespace Syrora.SoundStudio.Shell.Intrastructure {
    public sealed partial class AutofacDependencyResolver : IDependencyResolver {
        // Autofac containers are immutable once built: what is registered afterwards (ReactiveUI's own services)
        // is kept here and found after the container.
        private readonly ModernDependencyResolver registeredAfterBuild = new ModernDependencyResolver();

        public bool HasRegistration(Type serviceType, string contract = null) {
            return string.IsNullOrEmpty(contract) ? container.IsRegistered(serviceType) : container.IsRegisteredWithName(contract, serviceType);
        }

        /// <summary>An Autofac container cannot drop a registration once it is built.</summary>
        public void UnregisterCurrent(Type serviceType, string contract = null) {
            throw new NotSupportedException("Registrations cannot be removed from an Autofac container.");
        }

        /// <summary>An Autofac container cannot drop a registration once it is built.</summary>
        public void UnregisterAll(Type serviceType, string contract = null) {
            throw new NotSupportedException("Registrations cannot be removed from an Autofac container.");
        }
    }
}
