/*
 * Holds one negotiated remote Version in an instance exported as a singleton under both the
 * library's and the Phoenix provider interface. A value set through either interface is read back
 * through the other.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;

    using Syrora.MpHal.HardwareAbstractionInterfaces;

    using Galmeria.Phoenix.Composition;

    [Export(typeof(Syrora.MpHal.HardwareAbstractionInterfaces.IRemoteNegotiatedVersionProvider), typeof(IHalRemoteNegotiatedVersionProvider), IsSingleton = true)]
    public class HalRemoteNegotiatedVersionProvider : Syrora.MpHal.HardwareAbstractionInterfaces.IRemoteNegotiatedVersionProvider, IHalRemoteNegotiatedVersionProvider
    {
        /// <summary>
        /// Null until SetNegotiatedVersion is first called. Each call replaces it, and there is no
        /// locking.
        /// </summary>
        private Version negotiatedVersion;

        public Version GetNegotiatedVersion()
        {
            return this.negotiatedVersion;
        }

        public void SetNegotiatedVersion(Version version)
        {
            this.negotiatedVersion = version;
        }
    }
}
