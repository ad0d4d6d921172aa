using System;
using Autofac;

namespace Syrora.SoundStudio.Shell.Intrastructure {
    public sealed partial class AutofacDependencyResolver {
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
