/*
 * Merges two command and event sources. The first is a UtlServiceContractsFactory built in the
 * constructor from the chip configuration. The second is a runtime command-map factory that stays
 * null until InitializeProvider sets it from HIID properties. Single lookups try the
 * service-contract factory first and fall back to the runtime factory, so before
 * InitializeProvider only service-contract entries resolve. The listing properties merge both
 * sources, and service-contract entries win on a name or key collision.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Logical;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ChipService
{

    /// <summary>
    ///  will unify UtlServiceContractsFactory (that generates commands the old way using strings) + runtimeFactory (that generates HICommand and is generated dynamically at runtime based on the apps)
    /// </summary>
    public class HICommandEventFactoryProvider : IHICommandEventFactoryProvider
    {
        private readonly IChipConfigurationArtifacts chipConfiguration;
        private readonly IUtlServiceContractsFactory utlServiceContractsFactory;
        /// <summary>
        /// Null until InitializeProvider runs, and replaced on every later call.
        /// </summary>
        private IHICommandEventFactory commandMapFactory;

        public IList<IHICommand> Commands
        {
            get
            {
                var utlServiceContractCommands = ((IHICommandEventFactory)utlServiceContractsFactory).Commands;
                IList<IHICommand> otherCommands = commandMapFactory?.Commands;

                // Runtime commands are appended only when no service-contract command has the same
                // Name. Service commands A, B plus runtime commands B, C give A, B, C.
                if (((otherCommands?.Any()) ?? false))
                {
                    return utlServiceContractCommands
                                    .Concat(otherCommands
                                            .Where(command => !utlServiceContractCommands.Any(c => c.Name == command.Name)))
                                    .ToList();
                }

                return utlServiceContractCommands;
            }
        }

        /// <summary>
        /// Explicit interface version keyed by event id alone, while the public Events property
        /// keys by (eventId, serviceId).
        /// </summary>
        IDictionary<byte, IHIEvent> IHICommandEventFactory.Events
        {
            get
            {
                // The service-contract events are re-keyed by event id alone; if two services
                // share an event id, the first one is kept.
                var utlServiceContractsEvents = utlServiceContractsFactory.Events.GroupBy(e => e.Key.eventId).ToDictionary(g => g.Key, g => g.First().Value);

                if (commandMapFactory?.Events?.Any() ?? false)
                {
                    var runtimeEvents = commandMapFactory.Events;
                    // A runtime event whose id is already a service-contract key is dropped, so
                    // service ids 3 and 4 plus runtime ids 4 and 9 give 3, 4 (service) and 9.
                    return utlServiceContractsEvents.Concat(runtimeEvents.Where(kvp => 
                                                                                    !utlServiceContractsEvents.ContainsKey(kvp.Key)))
                                                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }

                return utlServiceContractsEvents;
            }
        }

        public IDictionary<(byte eventId, int serviceId), IHIEvent> Events
        {
            get
            {
                var utlServiceContractsEvents = utlServiceContractsFactory.Events;

                if (commandMapFactory?.Events?.Any() ?? false)
                {
                    // Runtime events are keyed by event id only, so each is re-keyed with its own
                    // ServiceId to match the service-contract key shape.
                    var runtimeEvents = commandMapFactory.Events.ToDictionary(e => (e.Key, e.Value.ServiceId), e => e.Value);
                    return utlServiceContractsEvents.Concat(runtimeEvents.Where(kvp =>
                                                                                    !utlServiceContractsEvents.ContainsKey(kvp.Key)))
                                                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }

                return utlServiceContractsEvents;
            }
        }

        public HICommandEventFactoryProvider(IChipConfigurationArtifacts chipConfiguration)
        {
            if (chipConfiguration == null) { throw new ArgumentNullException(nameof(chipConfiguration)); }
            this.chipConfiguration = chipConfiguration;
            this.utlServiceContractsFactory = new UtlServiceContractsFactory(chipConfiguration);

        }

        public void InitializeProvider(IReadOnlyDictionary<string, object> hiidProperties)
            
        {
             // Replaces the runtime factory, so calling this again with other HIID properties
             // switches the fallback source.
             commandMapFactory = this.chipConfiguration.GetOrAddRuntimeCommandMapFactory(hiidProperties);
        }

        public IHICommand CreateCommand(string name)
        {
            // Resolution order: the exact name in service contracts, then the last two
            // dot-separated segments in service contracts, then the runtime map. If none match,
            // NotSupportedException is thrown.
            if (((IHICommandEventFactory)utlServiceContractsFactory).TryCreateCommand(name, out IHICommand utlCommand))
            {
                return utlCommand;
            }

            if (TryCreateCommandFromLongPath(name, out utlCommand))
            {
                return utlCommand;
            }

            // Before InitializeProvider the runtime factory is null, so any name that failed both
            // service-contract lookups throws here.
            var runtimeCommand = commandMapFactory?.CreateCommand(name);
            if (runtimeCommand == null)
            {
                throw new NotSupportedException($"The command {name} is not found in the utl service contracts or in the Runtime Command Map");
            }

            return runtimeCommand;
        }

        /// <summary>
        /// Unlike CreateCommand, this does not try the last-two-segments lookup.
        /// </summary>
        public bool TryCreateCommand(string name, out IHICommand command)
        {
            if (((IHICommandEventFactory)utlServiceContractsFactory).TryCreateCommand(name, out command))
            {
                return true;
            }

            // Returns false when the runtime factory has not been set.
            return commandMapFactory?.TryCreateCommand(name, out command) ?? false;
        } 
        public void InitializeServiceContracts((uint serviceId, Version version)[] services)
        {
            utlServiceContractsFactory.InitializeServiceContracts(services);
        }

        public void ClearServiceContracts()
        {
            utlServiceContractsFactory.ClearServiceContracts();
        }

        public IHICommandEventFactory GetUtlServiceContractsFactory(uint serviceId, Version version)
        {
            // ExecutionContextUninitialized uses this to get its detect-info factory.
            return utlServiceContractsFactory.GetUtlServiceContractsFactory(serviceId,version);
        }

        public IHIEvent CreateEvent(string name)
        {
            if (((IHICommandEventFactory)utlServiceContractsFactory).TryCreateEvent(name, out var firstEvent))
            {
                return firstEvent;
            }

            // Unlike CreateCommand, events get no last-two-segments lookup.
            var secondEvent = commandMapFactory?.CreateEvent(name);
            if (secondEvent == null)
            {
                throw new NotSupportedException($"The event {name} is not found in the utl service contracts or in the Runtime Command Map");
            }

            return secondEvent;
        }

        public bool TryCreateEvent(string name, out IHIEvent hiEvent)
        {
            if (((IHICommandEventFactory)utlServiceContractsFactory).TryCreateEvent(name, out hiEvent))
            {
                return true;
            }

            // Reset so the out value is null when the runtime factory is absent.
            hiEvent = null;
            return commandMapFactory?.TryCreateEvent(name, out hiEvent) ?? false;
        }

        public bool HasCommand(string name)
        {
            if (((IHICommandEventFactory)utlServiceContractsFactory).HasCommand(name)) return true;
            return commandMapFactory?.HasCommand(name) ?? false;
        }

        /// <summary>
        /// This method is just to keep playing detect info commands with the new runtime command families
        /// as long a the command name is including it
        /// </summary>
        private bool TryCreateCommandFromLongPath(string name, out IHICommand command)
        {
            // Resolves a name with at least three dot-separated parts by its last two, so
            // "x.detect_info.info" and "a.b.detect_info.info" both look up "detect_info.info".
            // Null, empty, or one- and two-part names return false, because CreateCommand has
            // already tried those as exact names.
            if (string.IsNullOrEmpty(name))
            {
                command = null;
                return false;
            }

            string[] strings = name.Split('.');
            int numberOfStrings = strings.Length;

            // Check that there is a prefix before e.g. detect_info.info
            if (numberOfStrings >= 3) 
            {
                // Extract the last two parts of the string
                string lastTwoStringsConcat = strings[numberOfStrings - 2] + "." + strings[numberOfStrings - 1];
                return ((IHICommandEventFactory)utlServiceContractsFactory).TryCreateCommand(lastTwoStringsConcat, out command);
            }
            else
            {
                command = null;
                return false;
            }
        }
    }
}
