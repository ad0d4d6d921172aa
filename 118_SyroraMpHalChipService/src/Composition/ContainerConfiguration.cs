/*
 * Registers with Microsoft dependency injection, as singletons, the chip service and the
 * factories, controller states, command processors and remote-assistance parts it is built from.
 * Every registration is a factory lambda, so nothing is constructed here: each object is built on
 * its first resolution and then shared for the container's lifetime. Resolving IChipService walks
 * the graph through the medium session container factory, the medium session factory and the
 * session state factory down to the queue, controller, execution context and remote-assistance
 * factories. Optional services are fetched with GetService and may arrive as null. Required ones
 * use GetRequiredService, which throws when the host has not registered them.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.ChipService.CommandProcessors;
using Syrora.MpHal.ChipService.CommandProcessors.DeviceDataUpdate;
using Syrora.MpHal.ChipService.CommandProcessors.DeviceUpdate;
using Syrora.MpHal.ChipService.CommandProcessors.LegacyRemoteControl;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.ChipService.Composition;

/// <summary>
/// Registers the chip service and the parts it is built from. The host container supplies the medium
/// service, the configuration model providers (runtime model, HIID model, UTL service contracts), the
/// negotiated remote version, the remote-assistance cloud proxy, the action provider (workflow
/// processor), the HIID transformation engine, the CBOR serializer and the logging; a controlled-state timeout provider is optional, and the HI configuration storage (for example
/// SQLiteHIConfigurationStorage in the application's documents folder) is needed only by remote assistance.
/// </summary>
public sealed class ContainerConfiguration
{
    /// <summary>
    /// Adds registrations only and must run before the host builds its service provider. Because
    /// lambdas resolve their dependencies lazily, the order of the AddSingleton calls does not
    /// matter.
    /// </summary>
    public void Configure(IServiceCollection serviceCollection)
    {
        // The top of the graph. The logger provider is optional, so the chip service and the other
        // loggers here receive null when the host registers no ILoggerProvider.
        serviceCollection.AddSingleton<IChipService>(provider => new ChipServiceImplementation(
            provider.GetRequiredService<IMediumSessionContainerFactory>(),
            provider.GetService<ILoggerProvider>()));

        // Chain from the chip service downwards: container factory to session factory to session
        // state factory. Each link is a singleton, so all sessions share one instance of every
        // factory below.
        serviceCollection.AddSingleton<IMediumSessionContainerFactory>(provider => new MediumSessionContainerFactory(
            provider.GetRequiredService<IMediumSessionFactory>()));
        serviceCollection.AddSingleton<IMediumSessionFactory>(provider => new MediumSessionFactory(
            provider.GetRequiredService<ISessionStateFactory>(),
            provider.GetRequiredService<ICommunicationErrorFiltration>(),
            provider.GetService<ILoggerProvider>()));
        serviceCollection.AddSingleton<ICommunicationErrorFiltration>(provider => new CommunicationErrorFiltration(provider.GetService<ILoggerProvider>()));
        // The session state factory gathers the queue, controller and work-item factories plus
        // every remote-assistance factory. The HI configuration storage is wrapped in a Lazy so
        // the container resolves it only when Value is first read. Resolving this factory
        // therefore works without a storage registration, but reading Value then throws because
        // GetRequiredService is used inside.
        serviceCollection.AddSingleton<ISessionStateFactory>(provider => new SessionStateFactory(
            provider.GetRequiredService<ICommunicationQueueFactory>(),
            provider.GetRequiredService<IAuroraChipControllerContainerFactory>(),
            provider.GetRequiredService<IWorkItemExecutorFactory>(),
            provider.GetRequiredService<IMediumService>(),
            provider.GetRequiredService<IRemoteAssistanceTransportFactory>(),
            provider.GetRequiredService<IRemoteAssistanceEndUserTransportFactory>(),
            provider.GetRequiredService<IEndUserChipCallbacksFactory>(),
            provider.GetRequiredService<IRemoteAssistanceHcpPublisherFactory>(),
            provider.GetRequiredService<IRemoteAssistanceHcpPortScanningCallback>(),
            provider.GetRequiredService<ICloudConnectionFactory>(),
            new Lazy<IHIConfigurationStorage>(() => provider.GetRequiredService<IHIConfigurationStorage>()),
            provider.GetRequiredService<IHalDataSerializer>(),
            provider.GetService<ILoggerProvider>()));

        // Queue and controllers.
        serviceCollection.AddSingleton<ICommunicationQueueFactory>(provider => new CommunicationQueueFactory(provider.GetService<ILoggerProvider>()));
        // Has no dependencies, so the lambda ignores the provider.
        serviceCollection.AddSingleton<IWorkItemExecutorFactory>(_ => new WorkItemExecutorFactory());
        // The container factory gets the controller factory, which in turn needs the chip
        // accessor, configuration artifacts, processor selector, execution context factory, state
        // factory and UTL metadata handler switch factory.
        serviceCollection.AddSingleton<IAuroraChipControllerContainerFactory>(provider => new AuroraChipControllerContainerFactory(
            provider.GetRequiredService<IAuroraChipControllerFactory>()));
        serviceCollection.AddSingleton<IAuroraChipControllerFactory>(provider => new AuroraChipControllerFactory(
            provider.GetService<ILoggerProvider>(),
            provider.GetRequiredService<IChipAccessorFactory>(),
            provider.GetRequiredService<IMediumService>(),
            provider.GetRequiredService<IChipConfigurationArtifacts>(),
            provider.GetRequiredService<IChipCommandProcessorSelector>(),
            provider.GetRequiredService<IExecutionContextFactory>(),
            provider.GetRequiredService<IStateFactory>(),
            provider.GetRequiredService<IUtlMetadataHandlerSwitchFactory>()));
        // The accessor factory depends on the Ninjago.Logical.IHiidFactory registration below.
        // That registration is written with its full namespace rather than a using directive.
        serviceCollection.AddSingleton<IChipAccessorFactory>(provider => new ChipAccessorFactory(provider.GetRequiredService<Ninjago.Logical.IHiidFactory>()));
        // HiidFactory and several other parts share the one IChipConfigurationArtifacts instance,
        // so all of them read the same runtime model, HIID model and UTL contract providers.
        serviceCollection.AddSingleton<Ninjago.Logical.IHiidFactory>(provider => new HiidFactory(provider.GetRequiredService<IChipConfigurationArtifacts>()));
        // The UTL metadata handler switch factory depends on the negotiated remote version, the
        // same provider the HAL data serializer uses further down.
        serviceCollection.AddSingleton<IUtlMetadataHandlerSwitchFactory>(provider => new UtlMetadataHandlerSwitchFactory(
            provider.GetRequiredService<IRemoteNegotiatedVersionProvider>()));
        // Combines the three host-supplied model providers. The host must register all three, or
        // resolving anything that needs the artifacts throws.
        serviceCollection.AddSingleton<IChipConfigurationArtifacts>(provider => new ChipConfigurationArtifacts(
            provider.GetRequiredService<IRuntimeModelProvider>(),
            provider.GetRequiredService<IHiidModelProvider>(),
            provider.GetRequiredService<IUtlServiceContractProvider>()));

        // Controller states, transitions and execution contexts.
        serviceCollection.AddSingleton<IStateFactory>(provider => new StateFactory(
            provider.GetRequiredService<ITransitionStrategyFactory>(),
            provider.GetRequiredService<IExecutionContextFactory>(),
            provider.GetRequiredService<ICommandExecutionValidator>(),
            provider.GetService<ILoggerProvider>()));
        // The validator has no dependencies.
        serviceCollection.AddSingleton<ICommandExecutionValidator>(_ => new CommandExecutionValidator());
        // The transition strategy factory needs the price point verification registered on the
        // next line, which is stateless to construct.
        serviceCollection.AddSingleton<ITransitionStrategyFactory>(provider => new TransitionStrategyFactory(provider.GetRequiredService<IPricePointVerification>()));
        serviceCollection.AddSingleton<IPricePointVerification>(_ => new PricePointVerification());
        // The same execution context factory singleton goes both to the controller factory and to
        // the state factory. The controlled-state timeout provider is optional here and passed as
        // null when the host does not supply one.
        serviceCollection.AddSingleton<IExecutionContextFactory>(provider => new ExecutionContextFactory(
            provider.GetService<ILoggerProvider>(),
            provider.GetRequiredService<IPrivateTokenProvider>(),
            provider.GetRequiredService<IChipConfigurationArtifacts>(),
            provider.GetService<IControlledStateTimeoutProvider>(),
            provider.GetRequiredService<IConnectivityFactory>()));
        // Passes its logger as a named argument.
        serviceCollection.AddSingleton<IPrivateTokenProvider>(provider => new PrivateTokenProvider(loggerProvider: provider.GetService<ILoggerProvider>()));
        serviceCollection.AddSingleton<IConnectivityFactory>(_ => new ConnectivityFactory());

        // Command processors and remote assistance are registered by separate helpers. They add to
        // the same collection, so their services are resolvable from the lambdas above.
        ConfigureCommandProcessors(serviceCollection);
        ConfigureRemoteAssistance(serviceCollection);
    }

    /// <summary>
    /// Registers the NVRAM strategy factory and chip parameter extensions, then the command
    /// processor selector that owns every processor.
    /// </summary>
    private static void ConfigureCommandProcessors(IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<IWriteNvRamStrategyFactory>(_ => new WriteNvRamStrategyFactory());
        serviceCollection.AddSingleton<IChipParametersExtensions>(_ => new ChipParametersExtensions());

        // Runs once, on the first resolution of the selector. The medium service, configuration
        // artifacts and logger provider are resolved immediately. The processors themselves are
        // not.
        serviceCollection.AddSingleton<IChipCommandProcessorSelector>(provider =>
        {
            var mediumService = provider.GetRequiredService<IMediumService>();
            var chipConfiguration = provider.GetRequiredService<IChipConfigurationArtifacts>();
            var loggerProvider = provider.GetService<ILoggerProvider>();

            // Each processor sits in a Lazy and is constructed only when the selector first reads
            // its Value; the default Lazy mode then caches that one instance. Their lambdas
            // capture the provider, so a processor's own dependencies, such as the HIID
            // transformation engine, are resolved only at that point.
            Lazy<ControlChipCommandProcessor>[] control =
            [
                new(() => new DetectChipCommandProcessor()),
                new(() => new DetectInfoChipCommandProcessor(provider.GetService<ILogger<DetectInfoChipCommandProcessor>>())),
                new(() => new DetectInfoServiceVersionChipCommandProcessor()),
                new(() => new GetRssiChipCommandProcessor(mediumService, provider.GetService<ILogger<GetRssiChipCommandProcessor>>())),
                new(() => new HIControlChipCommandProcessor()),
                new(() => new IdentifyChipCommandProcessor()),
                new(() => new ReadLegacyInstrumentDeviceIdChipCommandProcessor()),
                new(() => new ReadUpdateIdChipCommandProcessor(provider.GetService<ILogger<ReadUpdateIdChipCommandProcessor>>())),
                new(() => new SideRecognitionBeepsChipCommandProcessor()),
                new(() => new UpdateBondingCommandChipCommandProcessor()),
                new(() => new WriteImageCommandProcessor(chipConfiguration, provider.GetRequiredService<IHiidTransformationEngine>())),
            ];

            // Operation processors, including the device update ones at the end. Several share the
            // one IActionProvider singleton and the captured logger provider. The NVRAM strategy
            // factory and chip parameter extensions come from the registrations at the start of
            // this method.
            Lazy<OperationChipCommandProcessor>[] operation =
            [
                new(() => new ActionChipCommandProcessor(provider.GetRequiredService<IActionProvider>())),
                new(() => new ApplyDeviceDataUpdatePackageChipCommandProcessor()),
                new(() => new BackgroundPersistChipCommandProcessor(provider.GetRequiredService<IWriteNvRamStrategyFactory>(), provider.GetService<ILogger<BackgroundPersistChipCommandProcessor>>())),
                new(() => new ChangeModeChipCommandProcessor()),
                new(() => new ChipParameterChipCommandProcessor(provider.GetRequiredService<IChipParametersExtensions>())),
                new(() => new ClearEusChipCommandProcessor(loggerProvider)),
                new(() => new ControlledStateTimeoutChipCommandProcessor()),
                new(() => new DfiActionChipCommandProcessor(provider.GetRequiredService<IActionProvider>(), loggerProvider)),
                new(() => new GetEusScopesChipCommandProcessor()),
                new(() => new GetFittingSystemDataChipCommandProcessor()),
                new(() => new GetProgramChipCommandProcessor(provider.GetRequiredService<IActionProvider>())),
                new(() => new HIConfigurationChipCommandProcessor()),
                new(() => new HIOperationChipCommandProcessor()),
                new(() => new ProgramChangeChipCommandProcessor(provider.GetRequiredService<IActionProvider>())),
                new(() => new ReadRawBinaryChipCommandProcessor()),
                new(() => new ResetChipCommandProcessor()),
                new(() => new ResetInternalChipCommandProcessor()),
                new(() => new SettingsDocumentChipCommandProcessor()),
                new(() => new WriteHiidChipCommandProcessor()),
                new(() => new WriteImageDataFlash()),
                new(() => new WriteNoc16BitRam()),
                new(() => new WriteRawBinaryChipCommandProcessor()),
                new(() => new ApplyDeviceUpdatePackageChipCommandProcessor(loggerProvider)),
                new(() => new BootIntoApplicationChipCommandProcessor(loggerProvider)),
                new(() => new ConfirmDeviceUpdateCommandProcessor(loggerProvider)),
                new(() => new InitializeDeviceUpdateSessionCommandProcessor(loggerProvider)),
                new(() => new KeepAliveDeviceUpdateCommandProcessor(loggerProvider)),
            ];

            // Interactive processors. The characteristic ones share the medium service captured
            // above, as do the RSSI processor in the control group and the characteristic
            // notifications processor here.
            Lazy<InteractiveChipCommandProcessor>[] interactive =
            [
                new(() => new CharacteristicNotificationsChipCommandProcessor(mediumService, provider.GetService<ILogger<CharacteristicNotificationsChipCommandProcessor>>())),
                new(() => new EventCommandProcessor()),
                new(() => new GetCurrentDeviceDataUpdatePackageChipCommandProcessor()),
                new(() => new GetDeviceDataUpdateStatusCommandProcessor()),
                new(() => new GetKeyIdChipCommandProcessor()),
                new(() => new HICommandPackageChipCommandProcessor()),
                new(() => new HIInteractiveChipCommandProcessor()),
                new(() => new ReadFromCharacteristicChipCommandProcessor(mediumService, provider.GetService<ILogger<ReadFromCharacteristicChipCommandProcessor>>())),
                new(() => new ReadHiidChipCommandProcessor(chipConfiguration)),
                new(() => new ServiceDiscoveryChipCommandProcessor(provider.GetService<ILogger<ServiceDiscoveryChipCommandProcessor>>())),
                new(() => new WriteToCharacteristicChipCommandProcessor(mediumService, provider.GetService<ILogger<WriteToCharacteristicChipCommandProcessor>>())),
            ];

            // The three groups are passed as separate arrays, keeping control, operation and
            // interactive processors apart for the selector.
            return new ChipCommandProcessorSelector(control, operation, interactive);
        });
    }

    /// <summary>
    /// Registers the serializer, the cloud connection and transport factories, and the function
    /// executer selectors, each keyed by the callback interface it serves.
    /// </summary>
    private static void ConfigureRemoteAssistance(IServiceCollection serviceCollection)
    {
        // The serializer depends on the negotiated remote version; the transport factory and the
        // session state factory both receive this same instance.
        serviceCollection.AddSingleton<IHalDataSerializer>(provider => new HalDataSerializer(
            provider.GetRequiredService<IRemoteNegotiatedVersionProvider>(),
            provider.GetService<ILoggerProvider>()));
        // Needs no dependencies.
        serviceCollection.AddSingleton<ICloudConnectionFactory>(_ => new CloudConnectionFactory());
        serviceCollection.AddSingleton<IRemoteAssistanceTransportFactory>(provider => new RemoteAssistanceTransportFactory(
            provider.GetRequiredService<IRemoteAssistanceCloudProxy>(),
            provider.GetRequiredService<IHalDataSerializer>(),
            provider.GetService<ILoggerProvider>()));
        serviceCollection.AddSingleton<IEndUserChipCallbacksFactory>(provider => new EndUserChipCallbacksFactory(provider.GetService<ILoggerProvider>()));

        // Unlike the command processors, these executers are constructed eagerly, all at once,
        // when this selector is first resolved.
        serviceCollection.AddSingleton<IFunctionExecuterSelector<IRemoteAssistanceEndUserTransport>>(provider => new EndUserClientFunctionExecuterSelector(
        [
            new ConnectFunctionExecuter(),
            new DisconnectFunctionExecuter(),
            new ExecuteChipCommandFunctionExecuter(provider.GetService<ILogger<ExecuteChipCommandFunctionExecuter>>()),
            new ExecuteChipCommandsFunctionExecuter(provider.GetService<ILogger<ExecuteChipCommandsFunctionExecuter>>()),
            new RemoveDetectedInstrumentFunctionExecuter(),
            new RetrieveMediumParameterFunctionExecuter(),
            new StartPortScanningFunctionExecuter(provider.GetService<ILoggerProvider>()),
            new StopPortScanningFunctionExecuter(),
        ]));
        // Only the event executer has a dependency. Its CBOR serializer is required, so resolving
        // this selector throws if the host does not register one.
        serviceCollection.AddSingleton<IFunctionExecuterSelector<IRemoteAssistanceHcpPublisher>>(provider => new HcpPublisherFunctionExecuterSelector(
        [
            new ConnectionStateChangedFunctionExecuter(),
            new EventReceivedFunctionExecuter(provider.GetRequiredService<ICborSerializer>()),
            new ProgramChangedFunctionExecuter(),
        ]));
        // A selector with a single port scan executer.
        serviceCollection.AddSingleton<IFunctionExecuterSelector<IRemoteAssistanceHcpPortScanningCallback>>(_ => new HcpPortScanningCallbackFunctionExecuterSelector(
        [
            new PortScanFunctionExecuter(),
        ]));

        // Here the HI configuration storage is fetched with GetService, so the end-user transport
        // factory receives null when the host registers none, whereas the Lazy passed to the
        // session state factory throws on Value in that case.
        serviceCollection.AddSingleton<IRemoteAssistanceEndUserTransportFactory>(provider => new RemoteAssistanceEndUserTransportFactory(
            provider.GetRequiredService<IFunctionExecuterSelector<IRemoteAssistanceEndUserTransport>>(),
            provider.GetService<IHIConfigurationStorage>(),
            provider.GetService<ILoggerProvider>()));
        // Receives the publisher selector registered above together with the optional logger
        // provider.
        serviceCollection.AddSingleton<IRemoteAssistanceHcpPublisherFactory>(provider => new RemoteAssistanceHcpPublisherFactory(
            provider.GetRequiredService<IFunctionExecuterSelector<IRemoteAssistanceHcpPublisher>>(),
            provider.GetService<ILoggerProvider>()));
        // Registered as the callback interface itself rather than a factory, so the single
        // instance is what the session state factory resolves.
        serviceCollection.AddSingleton<IRemoteAssistanceHcpPortScanningCallback>(provider => new RemoteAssistanceHcpPortScanningCallback(
            provider.GetRequiredService<IFunctionExecuterSelector<IRemoteAssistanceHcpPortScanningCallback>>(),
            provider.GetService<ILoggerProvider>()));
    }
}
