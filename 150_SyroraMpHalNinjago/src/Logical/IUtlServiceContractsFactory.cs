using System;
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// A factory for service-specific command and event factories, keyed by HIC service ID and
    /// version.
    /// </summary>
    public interface IUtlServiceContractsFactory : IHICommandEventFactory
    {
        /// <summary>
        /// Gets the UTL service contracts factory for the given HIC service ID.
        /// </summary>
        /// <param name="serviceId">The HIC service ID.</param>
        /// <param name="version">The supported version of the service.</param>
        /// <returns>The UTL service contracts factory for the given HIC service ID; NULL if the service is unknown.</returns>
        IHICommandEventFactory GetUtlServiceContractsFactory(uint serviceId, System.Version version);

        /// <summary>
        /// Initializes the event factory's services.
        /// </summary>
        /// <param name="services">The services.</param>
        void InitializeServiceContracts((uint serviceId, System.Version version)[] services);

        /// <summary>
        /// Clears / dispose the event factory's services.
        /// </summary>
        void ClearServiceContracts();

        /// <summary>
        /// Gets a dictionary of HIC events.
        /// Key: event id, service id
        /// Value: event instance
        /// </summary>
        IDictionary<(byte eventId, int serviceId), IHIEvent> Events { get; }
    }
}
