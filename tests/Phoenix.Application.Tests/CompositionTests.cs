using System.Reflection;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.Application.Genie.Composition;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Core;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator and log files with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class CompositionTests
{
    [Fact]
    public void TheStartsRegistrationComposesTheBusinessTierFacadeWhoseModuleRegistersTheBusinessCommands()
    {
        var container = StartComposition.Compose();
        try
        {

            var modules = container.Resolve<IEnumerable<IPhoenixModule>>().ToList();

            // The application's modules, and the modules the brand composition registers from the application UI parts'
            // exports (their plain builds: 174's fitting support, navigation control, instrument firmware upgrade support and local programming
            // devices, 179's view interaction controllers and programming devices' provider, 181's state controller, connection status and
            // fitting session id, the office integration, the usage logging, and the connection module with what it imports: the
            // detect/connect commands, beeps, entertainment, notification center, one-window dialog module, smart speaker handler;
            // 174's context help, 179's Technical Measurements command and 180's session-load error module).
            Assert.Equal(new[] { "BeepService", "BusinessTierFacadeModule", "CommunicationDevicesProvider", "ConnectionModule", "CoreDumpLoggingModule",
                "DetectConnectCommandWrapper", "DetectConnectOneWindowModule", "DialogsAndBannersTrackingModule", "EntertainmentModule", "FittingSupport", "HelpModule",
                "InstrumentFirmwareUpgradeSupport", "LocalProgrammingDevicesSelection", "MediumWatcher", "NavigationControlModule", "NavigationViewInteractionController",
                "NotificationCenterCommands", "OfficeIntegrationModule", "OneWindowConflictResolutionHelper", "QuickScanProgrammingDevice", "RemoteAssistanceConnectionStatusModule",
                "RemoteAssistanceFittingSessionIdModule", "RemoteAssistanceStateControllerModule", "SelectionViewInteractionController", "SessionLoadErrorGenieModule",
                "ShouldCloseEntertainmentFactory", "SmartSpeakerModuleEventHandler", "TechnicalMeasurementsModule", "UsageLoggingGenieModule" },
                modules.Select(m => m.GetType().Name).OrderBy(n => n));
            // One export is one instance for each service it exports: the module the start initializes is the state
            // controller the remote-assistance views drive.
            Assert.Same(modules.OfType<Galmeria.Phoenix.Application.RemoteAssistance.StateController.RemoteAssistanceStateControllerModule>().Single(),
                container.Resolve<Galmeria.Phoenix.Application.RemoteAssistance.StateController.IRemoteAssistanceStateController>());
            // The office events reach 179's office integration module, which logs through 179's usage logging.
            Assert.Same(modules.OfType<Galmeria.Phoenix.GenieViews.OfficeIntegrationModule>().Single(), container.Resolve<IOfficeEventHandler>());
            Assert.Same(modules.OfType<Galmeria.Phoenix.GenieViews.UsageLoggingGenieModule>().Single(),
                container.Resolve<Galmeria.Phoenix.CommonUI.Support.IUsageLoggingCommon>());
            // The connected sides the usage logging and the firmware upgrade support read are 179's connection module's.
            Assert.Same(modules.OfType<Galmeria.Phoenix.GenieViews.ConnectionModule>().Single(), container.Resolve<Galmeria.Phoenix.CommonUI.Support.IKnowConnectedSides>());
            var facadeModule = modules.OfType<BusinessTierFacadeModule>().Single();
            // The program's view controller (172) is the active-view provider the shell and the navigation control read.
            Assert.Same(Assert.IsType<Galmeria.Phoenix.CommonUI.ViewController>(container.Resolve<IViewController>()), container.Resolve<Galmeria.Phoenix.CommonUI.IActiveViewProvider>());
            // The in-situ confirmation the Noah event handlers request is the brand's (180), which shows its warning as a banner
            // through 179's audiogram warning provider and the program's notification service (172).
            Assert.IsType<Galmeria.Phoenix.GenieViews.ConfirmationService.InsituConfirmationService>(container.Resolve<IInsituConfirmationService>());
            Assert.IsType<Galmeria.Phoenix.CommonUI.NotificationService>(container.Resolve<Galmeria.Phoenix.CommonUI.INotificationService>());
            // The user interface's language the firmware upgrade support reads is the program's locale manager (172).
            Assert.IsType<Galmeria.Phoenix.CommonUI.Shell.UiLocaleManager>(container.Resolve<Galmeria.Phoenix.CommonUI.Core.IUiLocaleManager>());
            // The business-logic composition supplies the managers of the business-logic parts in the build, built with
            // their imports (the action queue, the application's event broker chain).
            Assert.NotNull(container.Resolve<Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros.ICROSManager>());
            Assert.NotNull(container.Resolve<Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager.IFeedbackMeasurementManager>());
            Assert.NotNull(container.Resolve<Galmeria.Phoenix.BusinessLogic.ActionQueue.IActionQueue>());
            Assert.Same(facadeModule, container.Resolve<ICacheBroker>("BusinessTierFacadeCache"));
            facadeModule.Initialize();
            var commands = container.Resolve<ICommandCatalog>();
            foreach (var id in new[] { CommandNames.LoadStandaloneDataCommand, "LoadNoahDataCommand", "ReprescribeAndSwitchToTuning",
                         "UnloadCurrentSessionCommand", "CheckNewAudiogramAvailableCommand", "VerifyAcousticsCommand", "VerifyAcousticsAfterConnection",
                         CommandNames.EnsureAcousticsAreVerified, "CheckSuggestReevaluateMeasuredRecdCommand", "CheckOfficeConnectionCommand",
                         "MuteTinnitus", "BrandsUnloadCurrentSessionCommand", "CloseDefaultRegionView", "ConversationActivityConsentNotificationCommand",
                         "ConversationActivityConsentNotificationNavigationCommand", "ConversationActivityConsentNotificationSummaryNavigationCommand",
                         "NotificationCenterCloseCommand", CommandNames.WaitForPendingActionsInActionQueue, CommandNames.WaitForPendingEventsInActionQueue })
            {
                Assert.True(commands.TryGetCommand(id, out _), id);
            }

            // A registered business command runs through the application's event aggregator: the consent message reaches
            // the notification center's subscribers.
            DataLoggingConsentEvent consent = null;
            container.Resolve<IEventAggregator>().Subscribe<DataLoggingConsentEvent>(e => consent = e);
            commands.GetCommand("ConversationActivityConsentNotificationCommand").Execute(null);
            Assert.Equal(NotificationCenterMessageConstants.ConversationActivityConsentMissingMessageId, consent?.NotificationId);

            // The brand's registrations replace the shared ones: its PCS provider reads the embedded PCS configuration.
            var pcs = container.Resolve<IPcsConfigurationProvider>();
            Assert.IsType<FittingSoftwarePcsConfigurationProvider>(pcs);
            Assert.Equal(string.Empty, pcs.ConfigurationUpdateLevel);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>The dialogs asked of the confirmation service, which shows them on the WPF program's dispatcher (not here).</summary>
    public class RequestedConfirmations : DispatchProxy
    {
        public List<string> Names { get; } = new();

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name == nameof(IConfirmationService.RequestConfirmation))
            {
                Names.Add(args!.OfType<string>().First());
            }

            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    [Fact]
    public void ASessionTheBusinessLogicLoadsAsInvalidOpensTheSessionLoadErrorDialog()
    {
        var container = StartComposition.Compose();
        try
        {
            var confirmations = DispatchProxy.Create<IConfirmationService, RequestedConfirmations>();
            container.RegisterInstance(confirmations, IfAlreadyRegistered.Replace);
            foreach (var module in container.Resolve<IEnumerable<IPhoenixModule>>())
            {
                module.Initialize();
            }

            var requested = ((RequestedConfirmations)(object)confirmations).Names;
            var sessionId = container.Resolve<Galmeria.Phoenix.CommonUI.Support.IFittingSupport>().SessionId;
            container.Resolve<IFittingEngineEventBroker>().SessionDataLoaded(sessionId, "InvalidSession", null);
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (requested.Count == 0 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }

            Assert.Equal(new[] { "SessionLoadErrorView" }, requested);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void TheStartResolvesWhatTheBootstrapperAsksForAndReadsItsDocumentsFromTheProgramFolder()
    {
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            // What PhoenixBootstrapper resolves, in its order (application services, state machine, office, fitting session).
            foreach (var service in new[] { typeof(ICCSCapabilitiesPreloader), typeof(Galmeria.Phoenix.Configuration.ComponentConfiguration.IQueryComponentConfiguration),
                         typeof(IPhoenixVersion), typeof(IEventAggregator), typeof(IApplicationStatusController), typeof(Galmeria.Phoenix.BusinessLogic.ActionQueue.IActionQueue),
                         typeof(IConditionCatalog), typeof(ICommandCatalog), typeof(Prism.Events.IEventAggregator), typeof(Galmeria.Phoenix.Application.Bootstrapper.PcsBackgroundChecker),
                         typeof(Galmeria.Phoenix.Application.StateMachineEngine.IApplicationStateMachineEngine), typeof(Galmeria.Phoenix.BusinessLogic.Office.IOfficeSystemManager),
                         typeof(Galmeria.Phoenix.BusinessLogic.Office.IDbInitialization), typeof(Syrora.MpConfig.IQueryVariabilityModel), typeof(Galmeria.Phoenix.Application.Bootstrapper.OfficeToRemAdapter),
                         typeof(Galmeria.Phoenix.BusinessLogic.SessionManager.ISessionManager), typeof(Galmeria.Phoenix.BusinessLogic.Office.IOfficeClientManager),
                         typeof(IFittingContextController), typeof(IViewController), typeof(Galmeria.Phoenix.ApplicationService.UsageLoggingService.IApplicationUsageLogging) })
            {
                Assert.NotNull(container.Resolve(service));
            }

            // The firmware upgrades (225) read the program's settings and the manufacturer info and version it ships; the upgrade
            // sessions' data engines are the online (810) and the offline one.
            foreach (var service in new[] { typeof(Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.IFirmwareUpgradeManager), typeof(Galmeria.Phoenix.BusinessLogic.DemoFlex.IDemoFlexManager),
                         typeof(Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.IDeviceFirmwareUpgradeManager) })
            {
                Assert.NotNull(container.Resolve(service));
            }
            var engines = container.Resolve<Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.IUpgradeServiceSelector>();
            Assert.NotSame(engines.GetFirmwareUpgradeDataEngine(Galmeria.Phoenix.BusinessLogic.UpdateMode.Online), engines.GetFirmwareUpgradeDataEngine(Galmeria.Phoenix.BusinessLogic.UpdateMode.Offline));

            // The remote-assistance manager's cloud (the preloader's import) is the brand's cloud plug-in's, loaded from the program folder.
            Assert.Same(container.Resolve<Galmeria.RemoteAssistance.CloudSessionInterface.IRemoteAssistanceCloudSession>(),
                container.Resolve<Galmeria.RemoteAssistance.CloudSessionInterface.IRemoteAssistanceCloudConfiguration>());

            // The documents the start reads come from the program folder, as its settings name it: the state machine definition
            // the engine is initialized with, the office setup's Noah module id, the organizer's standard layout.
            var documents = container.Resolve<Galmeria.Phoenix.Configuration.ComponentConfiguration.IQueryComponentConfiguration>();
            container.Resolve<Galmeria.Phoenix.Application.StateMachineEngine.IApplicationStateMachineEngine>()
                .Initialize(documents.GetConfigurationDocument("StateMachineEngine", "StandardFittingStateMachineDefinition"));
            Assert.NotNull(documents.GetConfigurationDocument("Bootstrapper", "Bootstrapper").Element("Office")!.Element("NoahSubModuleId"));
            var modules = container.Resolve<IEnumerable<IPhoenixModule>>().ToList();
            foreach (var module in modules)
            {
                module.Initialize();
            }
            Assert.Equal(new[] { "ClientStep", "FamilyStep", "InstrumentStep", "FittingStep" },
                container.Resolve<Galmeria.Phoenix.CommonUI.Support.INavigationControl>().OrganizerSteps.Select(step => step.Id));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
