/*
 * Implements the active state of a session/port pair. The constructor subscribes the callback
 * object with the chip service, and InitializeAsync runs service discovery and fills the catalog
 * plus two lookup tables that map event names to (serviceId, eventId) pairs and back. ExecuteAsync
 * turns an operation package into HI chip commands, folding all subscribe operations into one
 * command and all unsubscribe operations into another. It then sends them as one package, or,
 * below the bundling version, as separate calls: subscription first, service commands next,
 * unsubscription last. Incoming chip events are resolved through the reverse table and raised only
 * for subscribed names. Deactivate drops the chip subscription and returns a new
 * UninitializedState.
 */
using System.Collections.Concurrent;
using System.Xml.Linq;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MfDServiceManager.Processor;
using Syrora.MpHal.MfDServiceManager.ServiceDeclarations;

namespace Syrora.MpHal.MfDServiceManager.MfdServiceState
{
    public class ActivatedState : MfdServiceState
    {
        /// <summary>
        /// Threshold for sending every command in a single package. Version ordering treats 12.2
        /// and 12.2.1 as qualifying and 12.1 as not; a missing negotiated version falls back to
        /// this value.
        /// </summary>
        private static readonly Version VersionSupportingCommandBundling = new Version(12, 2);

        private readonly IChipService chipService;
        private readonly IUtlServiceContractProvider contractProvider;
        private readonly MfdEventChipCallbacks mfdEventChipCallbacks;
        private readonly IOperationResultProcessor operationResultProcessor;
        private readonly ILogger? logger;
        private readonly IRemoteNegotiatedVersionProvider versionProvider;
        /// <summary>
        /// Stays null until InitializeAsync completes, and ServiceCatalog and the package builder
        /// receive whatever is stored here.
        /// </summary>
        private IMfDServiceCatalog? mfDServiceCatalog;

        /// <summary>
        /// Event name to (serviceId, eventId), read by CreateChipCommands; filled only by the
        /// deferred Select in CreateServiceCatalog.
        /// </summary>
        private readonly Dictionary<string, (int serviceId, byte eventId)> eventMap = new();
        /// <summary>
        /// (serviceId, eventId) to event name, used by EventReceived for each chip event; the
        /// service id is cast to int so keys match MfDEventEventArgs.ServiceId.
        /// </summary>
        private readonly ConcurrentDictionary<(int serviceId, byte eventId), string> reverseEventMap = new();
        /// <summary>
        /// A name is added once per subscribe operation and List.Remove drops one occurrence, so
        /// subscribing twice and unsubscribing once still delivers the event.
        /// </summary>
        private readonly List<string> subscribedEvents = new();

        /// <summary>
        /// Initialize a new instance of <see cref="ActivatedState"/>
        /// </summary>
        /// <param name="mfdEventChipCallbacks"></param>
        /// <param name="chipService"></param>
        /// <param name="contractProvider"></param>
        /// <param name="operationResultProcessor"></param>
        /// <param name="versionProvider"></param>
        /// <param name="logger"></param>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        internal ActivatedState(MfdEventChipCallbacks mfdEventChipCallbacks, IChipService chipService,
            IUtlServiceContractProvider contractProvider, IOperationResultProcessor operationResultProcessor,
            IRemoteNegotiatedVersionProvider versionProvider, ILogger? logger, string sessionId, string port) :
            base(sessionId, port)
        {
            this.chipService = chipService;
            this.contractProvider = contractProvider;
            this.logger = logger;
            this.versionProvider = versionProvider;
            this.operationResultProcessor = operationResultProcessor;
            this.mfdEventChipCallbacks = mfdEventChipCallbacks;
            // The same callback object is passed to the UninitializedState returned by Deactivate
            // and then to the next ActivatedState, so Deactivate must detach this handler or a
            // discarded state would keep receiving events.
            this.mfdEventChipCallbacks.EventReceivedHandler += EventReceived;

            // Events that arrive before InitializeAsync fills reverseEventMap cannot be resolved
            // and are only logged as errors.
            this.chipService.Subscribe(sessionId, this.mfdEventChipCallbacks);
        }

        /// <summary>
        /// UninitializedState.ActivateAsync awaits this before it reports activation. Calling it
        /// again clears and rebuilds both event tables and replaces the catalog, but it leaves
        /// subscribedEvents unchanged.
        /// </summary>
        public async Task InitializeAsync()
        {
            ServiceDiscoveryChipCommand serviceDiscoveryChipCommand = new();

            var chipCommand = await chipService.ExecuteChipCommandAsync(sessionId, port, serviceDiscoveryChipCommand)
                .ConfigureAwait(false);

            // The cast assumes the chip service returns the command type it was given; any other
            // type throws InvalidCastException.
            ServiceDiscoveryChipCommand executedCommand = (ServiceDiscoveryChipCommand) chipCommand;
            mfDServiceCatalog = CreateServiceCatalog(executedCommand.Services.ToArray());
        }

        /// <inheritdoc />
        public override Task<MfdServiceState> ActivateAsync()
        {
            // A second activation returns this instance unchanged, so its catalog, tables and
            // subscriptions stay as they are.
            logger?.Info(
                "The MfDServiceManager was activated in ActivatedState without prior deactivation - new callbacks are ignored",
                nameof(ActivateAsync));

            return Task.FromResult((MfdServiceState) this);
        }

        /// <inheritdoc />
        public override IMfDServiceOperationPackageBuilder CreateServiceOperationPackageBuilder()
        {
            // Before InitializeAsync has run, the builder receives a null catalog.
            return new MfDServiceOperationPackageBuilder(ServiceCatalog);
        }

        /// <inheritdoc />
        public override MfdServiceState Deactivate()
        {
            // Steps run in this order: the chip subscription is dropped, listeners are told about
            // deactivation, and then the local handler is detached.
            chipService.Unsubscribe(sessionId, mfdEventChipCallbacks);

            OnActivationStateChanged(new ActivationStateChangedEventArgs(sessionId, port, ActivationState.Deactivated));

            mfdEventChipCallbacks.EventReceivedHandler -= EventReceived;
            // Only the shared dependencies carry over; the catalog, event tables and subscribed
            // names remain with this discarded instance.
            return new UninitializedState(mfdEventChipCallbacks, chipService, contractProvider, operationResultProcessor,
                versionProvider, logger,
                sessionId, port);
        }

        /// <inheritdoc />
        public override IMfDServiceCatalog? ServiceCatalog => mfDServiceCatalog;

        /// <summary>
        /// Receives events that the callback object has already filtered by session and port. An
        /// unknown (serviceId, eventId) pair is logged as an error. A known but unsubscribed event
        /// is logged and dropped.
        /// </summary>
        private void EventReceived(object? sender, MfDEventEventArgs mfDEventEventArgs)
        {
            if (reverseEventMap.TryGetValue((mfDEventEventArgs.ServiceId, mfDEventEventArgs.EventId),
                out var eventName))
            {
                var mfdServiceEvent = new MfdServiceEvent
                {
                    Name = eventName,
                    Output = mfDEventEventArgs.Output,
                    SequenceNumber = mfDEventEventArgs.SequenceNumber
                };

                bool eventSubscribed = subscribedEvents.Contains(eventName);
                if (eventSubscribed)
                {
                    OnMfDEventReceived(new EventReceivedEventArgs(sessionId, port, mfdServiceEvent));
                }

                logger?.Info($"Received event for session:{sessionId}, port:{port}, event:{eventName}, subscribed:{eventSubscribed}",
                    nameof(EventReceived));
            }
            else
            {
                logger?.Error($"Unable to resolve event! Session:{sessionId}, port:{port}, serviceId:{mfDEventEventArgs.ServiceId}, eventId:{mfDEventEventArgs.EventId}",
                    nameof(EventReceived));
            }
        }


        /// <inheritdoc />
        public override bool IsActivated()
        {
            return true;
        }

        /// <inheritdoc />
        public override async Task ExecuteAsync(IMfDServiceOperationPackage? operationPackage)
        {
            // A null package throws ArgumentNullException, even though the parameter is declared
            // nullable.
            ArgumentNullException.ThrowIfNull(operationPackage);

            // Neither empty check contacts the chip. A package that only unsubscribes names that
            // were never subscribed produces no commands and also returns at the second check.
            if (!operationPackage.Operations.Any())
            {
                return;
            }

            // subscribedEvents is already updated inside this call, before anything is sent to the
            // chip.
            var hiChipCommands = CreateChipCommands(operationPackage.Operations);
            if (hiChipCommands.Count == 0)
            {
                return;
            }

            // A null provider or a null version gives the threshold itself, so bundling is used by
            // default.
            var version = versionProvider?.GetNegotiatedVersion() ?? VersionSupportingCommandBundling;
            // For example, a negotiated 12.3 or 13.0 takes this single-call path, and 12.1 takes
            // the split path below.
            if (version >= VersionSupportingCommandBundling)
            {
                var chipCommand = await chipService.ExecuteChipCommandAsync(sessionId, port,
                    CreateHICommandPackageChipCommand(operationPackage, hiChipCommands)).ConfigureAwait(false);

                // The processor receives every operation in the package together with every
                // command the chip returned, including the subscription commands that
                // CreateChipCommands added.
                operationResultProcessor.ProcessOperationResult(operationPackage.Operations.ToArray(),
                    ((HICommandPackageChipCommand) chipCommand).Commands.ToArray());
            }
            else
            {
                // Handle subscription/unsubscription via hi devices
                var subscribeCommand =
                    hiChipCommands.SingleOrDefault(x => x.CommandName == DeviceKeys.SubscriptionServiceSubscribe);
                // CreateChipCommands adds at most one subscribe command. In this path it is sent
                // alone first, and its reply is not processed. For example, [Subscribe A, Service
                // X, Unsubscribe B] becomes three chip calls in the order A, X, B.
                if (subscribeCommand != null)
                {
                    await chipService.ExecuteChipCommandAsync(sessionId, port,
                        CreateHICommandPackageChipCommand(operationPackage, new[] { subscribeCommand })).ConfigureAwait(false);
                }

                // The ordinal prefix filter removes both subscription commands, and it also
                // removes any Service operation whose name starts with that prefix.
                var commandsToExecute = hiChipCommands
                    .Where(x => !x.CommandName.StartsWith(DeviceKeys.SubscriptionService, StringComparison.Ordinal))
                    .ToArray();
                // Only this middle call's results reach the processor; the replies to the separate
                // subscription calls are discarded.
                if (commandsToExecute?.Length > 0)
                {
                    var chipCommand = await chipService.ExecuteChipCommandAsync(sessionId, port,
                        CreateHICommandPackageChipCommand(operationPackage, commandsToExecute)).ConfigureAwait(false);

                    operationResultProcessor.ProcessOperationResult(operationPackage.Operations.ToArray(),
                        ((HICommandPackageChipCommand) chipCommand).Commands.ToArray());
                }

                // The unsubscribe command is sent last, after the service commands, which matches
                // its position at the end of the list.
                var unsubscribeCommand =
                    hiChipCommands.SingleOrDefault(x => x.CommandName == DeviceKeys.SubscriptionServiceUnsubscribe);
                if (unsubscribeCommand != null)
                {
                    await chipService.ExecuteChipCommandAsync(sessionId, port,
                        CreateHICommandPackageChipCommand(operationPackage, new[] { unsubscribeCommand })).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Every chip call in one ExecuteAsync shares the same settings. The session type goes
        /// through MapSessionType, and KeepSession chooses whether the HI session is kept or closed
        /// after execution.
        /// </summary>
        private HICommandPackageChipCommand CreateHICommandPackageChipCommand(IMfDServiceOperationPackage operationPackage,
            IEnumerable<HIChipCommand> commands)
        {
            return new HICommandPackageChipCommand()
            {
                Commands = commands,
                MinimumRequiredSession = MapSessionType(operationPackage.MinimumRequiredSession),
                PostExecutionHiSessionBehaviour = operationPackage.KeepSession
                    ? PostExecutionHiSessionBehaviour.KeepHiSession
                    : PostExecutionHiSessionBehaviour.CloseHiSession
            };
        }

        /// <summary>
        /// Service operations become commands in their original order. Subscribe and unsubscribe
        /// targets are collected into flat int lists that alternate service id and event id, so
        /// subscribing to (3,1) and (5,2) gives [3,1,5,2]. Any other operation kind throws
        /// ArgumentException.
        /// </summary>
        private List<HIChipCommand> CreateChipCommands(IEnumerable<IMfDServiceOperation> operations)
        {
            var commands = new List<HIChipCommand>();
            var subscribeEvents = new List<int>();
            var unsubscribeEvents = new List<int>();

            foreach (var operation in operations!)
            {
                switch (operation.OperationKind)
                {
                    case OperationKind.SubscribeEvent:
                        // A name that is missing from eventMap, for example because it is unknown
                        // or the catalog is not built yet, is skipped without an error and not
                        // recorded as subscribed.
                        if (eventMap.TryGetValue(operation.Name!, out var eventTuple))
                        {
                            subscribeEvents.Add(eventTuple.serviceId);
                            subscribeEvents.Add(eventTuple.eventId);
                            subscribedEvents.Add(operation.Name!);
                        }

                        continue;
                    case OperationKind.UnSubscribeEvent:
                        // Remove is evaluated first, so a name that was never subscribed produces
                        // no unsubscribe entry.
                        if (subscribedEvents.Remove(operation.Name!) && eventMap.TryGetValue(operation.Name!, out var unsubscribeEventTuple))
                        {
                            unsubscribeEvents.Add(unsubscribeEventTuple.serviceId);
                            unsubscribeEvents.Add(unsubscribeEventTuple.eventId);
                        }

                        continue;
                    case OperationKind.Service:
                        commands.Add(new HIChipCommand(false, true)
                        {
                            CommandName = operation.Name!, Input = operation.Input!, Output = operation.Output!
                        });

                        continue;
                }

                // This throw is reached only when no case matched, because every case ends in
                // continue.
                throw new ArgumentException($"Invalid event operation {operation.OperationKind}");
            }

            if (subscribeEvents.Count > 0)
            {
                var command = new HIChipCommand(false, true)
                {
                    CommandName = DeviceKeys.SubscriptionServiceSubscribe,
                    Input = new Dictionary<string, object>
                    {
                        {DeviceKeys.EventInfo, subscribeEvents.ToArray()}
                    },
                    Output = new Dictionary<string, object>()
                };

                // Inserted at index 0 so that the subscription comes before all service commands
                // in the bundle.
                commands.Insert(0, command);
            }

            if (unsubscribeEvents.Count > 0)
            {
                var command = new HIChipCommand(false, true)
                {
                    CommandName = DeviceKeys.SubscriptionServiceUnsubscribe,
                    Input = new Dictionary<string, object>
                    {
                        {DeviceKeys.EventInfo, unsubscribeEvents.ToArray()}
                    },
                    Output = new Dictionary<string, object>()
                };

                // Appended after the service commands, so the unsubscription always runs last.
                commands.Add(command);
            }

            return commands;
        }

        /// <summary>
        /// Translates the manager's session types to the chip service's types; any unlisted value
        /// throws InvalidOperationException.
        /// </summary>
        private ChipService.SessionType MapSessionType(SessionType sessionType)
        {
            return sessionType switch
            {
                SessionType.Session => ChipService.SessionType.HearingInstrumentSession,
                SessionType.NoSession => ChipService.SessionType.NoHearingInstrumentSession,
                SessionType.PairingSession => ChipService.SessionType.HearingInstrumentPairingSession,
                SessionType.PermanentPairingSession => ChipService.SessionType.HearingInstrumentPermanentPairingSession,
                _ => throw new InvalidOperationException($"The session type [{sessionType}] could not be mapped.")
            };
        }

        /// <summary>
        /// Takes the contracts that the provider reports as compatible with the discovered
        /// (serviceId, version) pairs. Contracts without a Document are left out of the catalog,
        /// and their events cannot be resolved.
        /// </summary>
        private IMfDServiceCatalog CreateServiceCatalog((uint serviceId, Version version)[] discoveredServices)
        {
            var serviceDeclarations = new List<MfDServiceDeclaration>();

            // Both tables are cleared first so that a repeated discovery does not keep entries
            // from an earlier catalog.
            reverseEventMap.Clear();
            eventMap.Clear();
            
            var contracts = contractProvider.GetCompatibleUtlServiceContracts(discoveredServices);
            foreach (var contract in contracts)
            {
                if (contract.Document != null)
                {
                    var commandMap = new HICommandEventFactory(new XDocument(contract.Document));
                    var serviceId = contract.Identification.ServiceId;
                    var serviceName = contract.Identification.ServiceName;
                    // Select is deferred, so this lambda does not run here. The two tables are
                    // written only when eventDeclarations is enumerated, and they are written
                    // again on every later enumeration.
                    var eventDeclarations = commandMap.Events.Values.Select(ev =>
                    {
                        // When two contracts share a service id and event code, or share an event
                        // name, the entry written last replaces the earlier one in that table.
                        reverseEventMap[((int) serviceId, ev.EventCode)] = ev.Name;
                        eventMap[ev.Name] = ((int) serviceId, ev.EventCode);
                        return new MfDEventDeclaration(ev.Name, ev.OutputParameterDefinitions);
                    });

                    var operationDeclarations = new List<IMfDOperationDeclaration>();
                    foreach (var command in commandMap.Commands)
                    {
                        operationDeclarations.Add(new MfDOperationDeclaration(command.Name,
                            command.InputParameterDefinitions.Keys, command.OutputParameterDefinitions.Keys));
                    }
                    var version = contract.Identification.Version;
                    serviceDeclarations.Add(new MfDServiceDeclaration(serviceName!, version, operationDeclarations,
                        eventDeclarations));
                }
            }

            return new MfDServiceCatalog(serviceDeclarations);
        }
    }
}
