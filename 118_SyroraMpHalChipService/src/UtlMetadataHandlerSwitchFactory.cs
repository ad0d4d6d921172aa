/*
 * Makes metadata handler switches that all share the one negotiated-version provider given at
 * construction. Each call builds a new switch bound to the given medium session, so each switch
 * keeps its own cached participant.
 */
using System;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Responsible for creating <see cref="IUtlMetadataHandlerSwitch"/> instances.
    /// </summary>
    internal class UtlMetadataHandlerSwitchFactory : IUtlMetadataHandlerSwitchFactory
    {
        private readonly IRemoteNegotiatedVersionProvider remoteNegotiatedVersionProvider;

        internal UtlMetadataHandlerSwitchFactory(IRemoteNegotiatedVersionProvider remoteNegotiatedVersionProvider)
        {
            this.remoteNegotiatedVersionProvider = remoteNegotiatedVersionProvider ?? throw new ArgumentNullException(nameof(remoteNegotiatedVersionProvider));
        }

        /// <summary>
        /// A null session is rejected by the switch's constructor.
        /// </summary>
        public IUtlMetadataHandlerSwitch Create(IMediumSession mediumSession)
        {
            return new UtlMetadataHandlerSwitch(remoteNegotiatedVersionProvider, mediumSession);
        }
    }
}
