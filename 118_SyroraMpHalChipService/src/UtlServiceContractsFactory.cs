/*
 * Creates UTL commands and events by routing each dotted name to a per-service factory, keyed by
 * the text before the first dot. The routing table is empty until InitializeServiceContracts fills
 * it from the chip configuration for a list of service ids and versions. That call also adds a
 * custom subscription service factory, and it rebuilds the flattened Commands list and the Events
 * map from all of the factories. ClearServiceContracts empties all three again, so lookups then
 * fail until the next initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// A class that can be used for creating UTL commands and events based on the currently loaded service contracts.
    /// </summary>
    internal class UtlServiceContractsFactory : IUtlServiceContractsFactory, IHICommandEventFactory
    {
        private readonly IChipConfigurationArtifacts chipConfiguration;
        /// <summary>
        /// Events through this interface throws NotSupportedException. Events here are only exposed
        /// through the public map keyed by event id and service id.
        /// </summary>
        IDictionary<byte, IHIEvent> IHICommandEventFactory.Events => throw new NotSupportedException();
        /// <summary>
        /// Replaced wholesale on each initialization. Until then it is empty, so CreateCommand and
        /// CreateEvent throw and the Try methods return false.
        /// </summary>
        private IDictionary<string, IHICommandEventFactory> serviceContractFactories = new Dictionary<string, IHICommandEventFactory>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UtlServiceContractsFactory"/> class.
        /// </summary>
        /// <param name="chipConfiguration">The chip information containing the service descriptors and the chip units (for HI Out Event context generation).</param>
        public UtlServiceContractsFactory(IChipConfigurationArtifacts chipConfiguration)
        {
            this.chipConfiguration = chipConfiguration ?? throw new ArgumentNullException(nameof(chipConfiguration));
        }

        /// <inheritdoc Cref="IUtlServiceContractsFactory.Commands"/>
        public IList<IHICommand> Commands { get; private set; } = new List<IHICommand>();

        /// <inheritdoc Cref="IUtlServiceContractsFactory.Events"/>
        public IDictionary<(byte eventId, int serviceId), IHIEvent> Events { get; private set; } = new Dictionary<(byte eventId, int serviceId), IHIEvent>();

        /// <inheritdoc/>
        public IHICommand CreateCommand(string name)
        {
            // The service key is everything before the first dot. For example, "audio.set.level"
            // routes to "audio", and a name with no dot uses the whole name as the key.
            string service = name.Split('.').First();
            if (!serviceContractFactories.TryGetValue(service, out var contractFactory))
            {
                throw new InvalidOperationException($"No service contracts found for the service [{service}].");
            }

            return contractFactory.CreateCommand(name);
        }

        /// <inheritdoc/>
        public bool TryCreateCommand(string name, out IHICommand? command)
        {
            // An empty or null name returns false here, before Split runs.
            if (string.IsNullOrEmpty(name))
            {
                command = null;
                return false;
            }

            string service = name.Split('.').First();
            if (!serviceContractFactories.TryGetValue(service, out var contractFactory))
            {
                command = null;
                return false;
            }

            return contractFactory.TryCreateCommand(name, out command);
        }

        /// <inheritdoc cref="IUtlServiceContractsFactory.InitializeServiceContracts"/>
        public void InitializeServiceContracts((uint serviceId, Version version)[] services)
        {
            // The routing table becomes the dictionary the chip configuration returns for these
            // services.
            serviceContractFactories = chipConfiguration.GetOrAddUtlServiceContractsFactories(services);
            // Add throws ArgumentException if the returned dictionary already holds this key.
            serviceContractFactories.Add(
                                        "subscription_service",
                                        new CustomHICommandEventFactory());

            // Commands from every service are flattened into one new list, in the order the
            // factories are enumerated.
            Commands = serviceContractFactories.Values.SelectMany(contractFactory => contractFactory.Commands).ToList();
            // Keys pair the event id with its service id, so the same event id in two services
            // does not collide. ToDictionary throws if the same pair appears twice.
            Events = serviceContractFactories.Values
                .SelectMany(contractFactory => contractFactory.Events)
                .ToDictionary(e => (e.Key, e.Value.ServiceId), e => e.Value);
        }

        /// <inheritdoc />
        public void ClearServiceContracts()
        {
            // The list and map are cleared in place, so anyone holding the same Commands or Events
            // instance sees them emptied.
            serviceContractFactories.Clear();
            Commands.Clear();
            Events.Clear();
        }

        /// <summary>
        /// Gets the <see cref="IHICommandEventFactory"/> that corresponds to a specific service ID and version.
        /// </summary>
        /// <param name="serviceId">The service ID.</param>
        /// <param name="version">The service version.</param>
        /// <returns>A component that is able to create events and commands for the specified service unit version/decoding context.</returns>
        public IHICommandEventFactory GetUtlServiceContractsFactory(uint serviceId, Version version)
        {
            // Asks for exactly one service. If no entry comes back, SingleOrDefault yields a
            // default pair whose null Value triggers the exception. More than one entry makes
            // SingleOrDefault throw.
            return chipConfiguration.GetOrAddUtlServiceContractsFactories(new[] { (serviceId, version!) }).SingleOrDefault().Value ??
                   throw new InvalidOperationException($"No service contract found for the service ID [{serviceId}] and version [{version}].");
        }

        /// <inheritdoc/>
        public IHIEvent CreateEvent(string name)
        {
            string service = name.Split('.').First();
            if (!serviceContractFactories.TryGetValue(service, out var contractFactory))
            {
                throw new InvalidOperationException($"No service contracts found for the service [{service}].");
            }

            return contractFactory.CreateEvent(name);
        }

        /// <inheritdoc/>
        public bool TryCreateEvent(string name, out IHIEvent? hIEvent)
        {
            // Same routing as TryCreateEvent's sibling methods. An empty name splits to an empty
            // key.
            string service = name.Split('.').First();
            if (!serviceContractFactories.TryGetValue(service, out var contractFactory))
            {
                hIEvent = null;
                return false;
            }

            return contractFactory.TryCreateEvent(name, out hIEvent);
        }

        /// <inheritdoc/>
        public bool HasCommand(string name)
        {
            // False when the service is unknown, so callers can probe without catching exceptions.
            string service = name.Split('.').First();
            if (!serviceContractFactories.TryGetValue(service, out var contractFactory))
            {
                return false;
            }

            return contractFactory.HasCommand(name);
        }
    }
}
