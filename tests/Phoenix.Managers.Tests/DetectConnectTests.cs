using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Microsoft.Extensions.DependencyInjection;
using Phoenix.FineTuning.Tests;

// The tests share the process's configuration file (the capability service's environment) and the service locator.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Phoenix.Managers.Tests;

public class DetectConnectTests
{
    internal const string SessionId = "fitting-detect";

    /// <summary>
    /// The application layer's parts the business logic reports to: its business-tier facade (the office callback) and core; the
    /// common UI and its support (the connect flow's decision collectors), whose exports the brand's composition (177) registers.
    /// </summary>
    internal static readonly string[] Application =
    {
        "Galmeria.Phoenix.Application.BusinessTierFacade",
        "Galmeria.Phoenix.Application.ApplicationCore",
        "Phoenix.Application.CommonUI",
        "Phoenix.Application.CommonUI.Support",
        // The brand's shared views' and the remote assistance's plain builds (the programming devices' provider and the remote
        // assistance's state, which 174's instrument firmware upgrade support reads), as the start's brand composition scans them.
        "Phoenix.Application.GenieSharedViews",
        "Galmeria.Phoenix.Application.RemoteAssistance",
    };

    [Fact]
    public async Task AWiredHearingAidIsDetectedThroughTheDetectManager()
    {
        var host = Compose();
        var instrument = await DetectAsync(host);

        // The stand-in's instrument is in the medium connection of the session, with its serial number and the product
        // configuration its HIID names.
        Assert.Equal("20264711", instrument.Serial);
        Assert.NotNull(instrument.HipcConfiguration);
    }

    [Fact]
    public async Task TheDetectedHearingAidIsConnectedThroughTheConnectManager()
    {
        var host = Compose();
        // The instrument was fitted before (its fitting completed, the fitting software's data stored on it).
        await FitAsync(host);
        var instrument = await DetectAsync(host);
        Assert.NotNull(instrument.HipcConfiguration);
        await ConnectAsync(host, instrument);

        Assert.Equal(InstrumentConnectionStatus.MainCommunicationConnection, ConnectionStatus(host));
    }

    [Fact]
    public async Task AHearingAidWhoseFittingIsTheSessionsIsConnectedAgain()
    {
        var host = await ConnectAndDisconnectAsync();
        await ConnectAgainAsync(host);

        Assert.Equal(InstrumentConnectionStatus.MainCommunicationConnection, ConnectionStatus(host));
    }

    [Fact]
    public async Task AFactoryNewHearingAidIsConnectedWithTheSessionsSettings()
    {
        var host = await ConnectAndDisconnectAsync(services => services.AddSingleton<ISettingsDecisionCollector>(new FirstFitUser()));
        // The session is loaded, as a client's loading leaves it (265's LoadFittingSessionDataAsync): its changes go to the instruments.
        using (var loaded = host.Get<ISessionStorage>().GetSessionForWrite(SessionId))
        {
            loaded.Session.IsCompleted = true;
            loaded.Commit();
        }

        DeviceLayer.Managers.Tests.InstrumentModel.AsNew(host.Device);
        await ConnectAgainAsync(host);

        Assert.Equal(InstrumentConnectionStatus.MainCommunicationConnection, ConnectionStatus(host));
        // The factory-new instrument has no settings of its own to go back to.
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium));
        Assert.False(medium.DeviceDataToRevertTo.Left.RevertAllowed);
        await AssertTheInstrumentHoldsTheSessionsFittingAsync(host, medium);
    }

    [Fact]
    public async Task AFactoryNewHearingAidIsFittedFirstThroughTheOrchestratorAndConnected()
    {
        var host = OrchestratorTests.Compose(moreServices: services => services.AddSingleton<ISettingsDecisionCollector>(new FirstFitUser()));
        // The fitting session of a client, in which the factory-new instrument is detected.
        DryIoc.Resolver.Resolve<Galmeria.Phoenix.BusinessLogic.SessionManager.ISessionManager>((DryIoc.IResolver)host.Services, "Implementation")
            .StartFittingSession(SessionId, new Galmeria.Phoenix.BusinessLogic.Office.OfficeConnectionKey { ConnectionData = "office", ModuleId = 1 }.ToString(), "1.0.0");
        DeviceLayer.Managers.Tests.InstrumentModel.AsNew(host.Device);
        var instrument = await DetectAsync(host);
        OrchestratorTests.AddClient(host, [20, 25, 35, 50, 65, 70]);

        // The orchestrator selects the instrument and prescribes its first fit; the session as a client's loading leaves it.
        DryIoc.Resolver.Resolve<Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator.IBusinessLogicOrchestrator>((DryIoc.IResolver)host.Services, "Implementation")
            .SelectInstrumentsAndGetSessionSummary(SessionId, new Sideable<Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.InstrumentKey> { Left = new() { InstrumentId = instrument.HipcConfiguration, SerialNumber = instrument.Serial, InstrumentGeneration = "1.0" } });
        using (var loaded = host.Get<ISessionStorage>().GetSessionForWrite(SessionId))
        {
            loaded.Session.IsCompleted = true;
            loaded.Commit();
        }

        host.Get<IConnectManager>().Connect(SessionId, CommunicationMedium.WiredSerial, false);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(SessionId);
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => ConnectionStatus(host) == InstrumentConnectionStatus.MainCommunicationConnection);
        Assert.Equal(InstrumentConnectionStatus.MainCommunicationConnection, ConnectionStatus(host));
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium));
        await AssertTheInstrumentHoldsTheSessionsFittingAsync(host, medium);
    }

    /// <summary>The connect wrote the session's fitting to the instrument: once persisted, it holds the session's fitting id.</summary>
    private static async Task AssertTheInstrumentHoldsTheSessionsFittingAsync(DeviceLayer.Managers.Tests.Host host, MediumConnectionSession medium)
    {
        var chip = host.Get<Syrora.MpHal.ChipService.IChipService>();
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => Syrora.MpHal.ChipService.HiidDataExtensions.GetFittingState(chip.GetSessionData(medium.MediumConnectionId).DetectedInstruments["Left"].HiidData) == "Completed");
        var written = await host.Get<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IFittingManager>().GetDeviceDataAsync(
            medium.MediumConnectionId, "Left", FittedHipcConfiguration(), null, Galmeria.Phoenix.HalDataTypes.DeviceDataRetrievalOption.ForceFromHi);
        Assert.Equal(host.Get<ISessionStorage>().GetSessionForRead(SessionId).FittingControlState.FittingId.Left, written.FittingId);
    }

    [Fact]
    public async Task AHearingAidFittedElsewhereSinceIsConnectedWithTheSessionsSettingsTheUserKeeps()
    {
        var host = await ConnectAndDisconnectAsync();
        await FitAsync(host);
        // 179's select-settings step: the user keeps the last session's settings.
        ((User)host.Get<ISettingsDecisionCollector>()).Source = SettingSelection.LastSession;
        await ConnectAgainAsync(host);

        Assert.Equal(InstrumentConnectionStatus.MainCommunicationConnection, ConnectionStatus(host));
        // The session's settings went over the instrument's.
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium));
        Assert.True(medium.ConnectionState.Left.InstrumentSettingsOverwritten);
    }

    /// <summary>
    /// Connects the instrument fitted elsewhere (the session takes its settings) and disconnects it.
    /// </summary>
    private static async Task<DeviceLayer.Managers.Tests.Host> ConnectAndDisconnectAsync(Action<IServiceCollection> moreServices = null)
    {
        var host = Compose(moreServices);
        await FitAsync(host);
        await ConnectAsync(host, await DetectAsync(host));
        host.Get<IConnectManager>().Disconnect(SessionId);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(SessionId);
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => ConnectionStatus(host) == InstrumentConnectionStatus.Disconnected);
        return host;
    }

    /// <summary>Detects the session's instrument again and connects it (its selection is the session's).</summary>
    private static async Task ConnectAgainAsync(DeviceLayer.Managers.Tests.Host host)
    {
        host.Get<IDetectManager>().StartDetection(SessionId, CommunicationMedium.WiredSerial, false);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(SessionId);
        // The user connects once the detection has ended (its end reaches the queue after the start returned).
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium) && medium.DetectionStatus == InstrumentDetectionStatus.Ready);
        host.Get<IConnectManager>().Connect(SessionId, CommunicationMedium.WiredSerial, false);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(SessionId);
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => ConnectionStatus(host) == InstrumentConnectionStatus.MainCommunicationConnection);
    }

    [Fact]
    public async Task TheDetectionOfTheSelectedHearingAidEndsWhenItAbortsTheRunningScan()
    {
        // The session's instrument comes back from its firmware upgrade factory-new.
        var host = await ConnectAndDisconnectAsync();
        DeviceLayer.Managers.Tests.InstrumentModel.AsNew(host.Device);

        // The programmer still probes its other socket when the detection finds the selected instrument, which aborts the scan.
        host.Medium.ScanTime = TimeSpan.FromMinutes(2);
        host.Get<IConnectManager>().ConnectToSelectedInstruments(SessionId, CommunicationMedium.WiredSerial, false);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(SessionId).WaitAsync(TimeSpan.FromSeconds(60));

        // The connect flow went on with the instrument detected on its side, past the conflicts of the selected side alone (the
        // unselected side is not present), and connected it with the session's settings.
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => ConnectionStatus(host) == InstrumentConnectionStatus.MainCommunicationConnection);
        Assert.Equal(InstrumentConnectionStatus.MainCommunicationConnection, ConnectionStatus(host));
    }

    [Fact]
    public async Task ADetectionErrorEndsTheDetectionWithThatError()
    {
        // The HAL reports an error for the medium session while the detect engine reads the instruments it finds.
        var engine = new Galmeria.Phoenix.BusinessLogic.DetectConnectEngine.DetectEngine(
            System.Reflection.DispatchProxy.Create<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IHIConnectionManager, FailingDetection>(),
            id => new Galmeria.Phoenix.BusinessLogic.DetectConnectEngine.AsyncDetectionCallbacks(id, null),
            null,
            null);

        var result = await Task.Run(() => engine.DetectInstrumentsAsync("medium", ["20264711"], Galmeria.Phoenix.BusinessLogic.HIConnection.InstrumentScanMode.FullScan)).WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal("MediumLost", result.Exception?.ErrorId);
    }

    /// <summary>The HAL's detection on a medium that is lost: it reports the error and ends.</summary>
    internal class FailingDetection : System.Reflection.DispatchProxy
    {
        protected override object Invoke(System.Reflection.MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.Name == nameof(Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IHIConnectionManager.DetectAsync))
            {
                ((Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IDetectionCallbacks)args[1]).DetectError((string)args[0], "MediumLost", "The medium was lost.");
            }

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The user takes the detected instrument on the side it is fitted on (left) and connects it; with coreDumpLogging the
    /// fitter's preference for reading instruments' error logs is set and the medium is queried for core dumps.
    /// </summary>
    internal static async Task ConnectAsync(DeviceLayer.Managers.Tests.Host host, Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument instrument, bool coreDumpLogging = false)
    {
        Assert.True(host.Get<ISessionStorage>().TryGetSessionForWrite(SessionId, out var select));
        using (select)
        {
            select.Session.InstrumentSelection.Assign(StrictSide.Left, new InstrumentSelectionData { SerialNumber = instrument.Serial, InstrumentKey = instrument.HipcConfiguration, InstrumentGeneration = "1.0" });
            select.Session.HcpPreferences.InstrumentErrorLoggingEnabled = coreDumpLogging;
            select.Commit();
        }

        // The connect manager as the application calls it (211's wrapper queues the connect on the session's queue).
        host.Get<IConnectManager>().Connect(SessionId, CommunicationMedium.WiredSerial, coreDumpLogging);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(SessionId);
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => ConnectionStatus(host) == InstrumentConnectionStatus.MainCommunicationConnection);
    }

    /// <summary>The product configuration the instrument is fitted with (its model and acoustics).</summary>
    internal static Dictionary<string, object> FittedHipcConfiguration() => new()
    {
        ["GenericModel"] = "HIPC.GenericModel.GM7",
        ["InternalInstrumentModel"] = "HIPC.InternalInstrumentModel.Alpha",
        ["HardwarePlatform"] = "HIPC.HardwarePlatform.HP1",
        ["ReleasePackageVersion"] = DeviceLayer.Managers.Tests.InstrumentModel.ReleasePackageVersion,
        ["EarPiece"] = "HIPC.Earpiece.A",
        ["Hook"] = "HIPC.Hook.B",
        ["Vent"] = "HIPC.Vent.A",
        ["Tubing"] = "HIPC.Tubing.B",
        ["FittingLevelAcoustics"] = "HIPC.FittingLevelAcoustics.A",
    };

    internal static async Task FitAsync(DeviceLayer.Managers.Tests.Host host)
    {
        DeviceLayer.Managers.Tests.InstrumentModel.AsNew(host.Device);
        var port = await host.ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive);
        var fitting = host.Get<Syrora.MpHal.FittingManager.IFittingManager>();
        var data = new Syrora.MpHal.HearingInstrumentContracts.DeviceData
        {
            FittingId = Guid.NewGuid(),
            HipcConfiguration = FittedHipcConfiguration(),
            HiidSelection = new Syrora.MpHal.HearingInstrumentContracts.HiidData { Version = DeviceLayer.Managers.Tests.InstrumentModel.HiidVersion, Properties = new Dictionary<string, object>
            {
                ["HIID.ApplicationStagingInfo.FittedSide"] = "Left",
                ["HIID.ApplicationStagingInfo.FittingPassword"] = "0000",
                ["HIID.ApplicationStagingInfo.FittingPasswordExpiryDate"] = new DateTime(2027, 1, 1),
                ["HIID.EIMProductModelKey.GainReduction"] = 0,
                ["HIID.SerialNumbers.companion_serial_number"] = "20264712",
                ["HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion"] = new Version(1, 0, 0),
                ["HIID.Wireless.gap_device_name"] = DeviceLayer.Managers.Tests.InstrumentModel.GapDeviceName,
                ["HIID.SerialNumbers.this_device_companion_id"] = "1",
                ["HIID.SerialNumbers.other_device_companion_id"] = "2",
            } },
            ProdRegs = new Syrora.MpHal.HearingInstrumentContracts.ProdRegs { Units = [new Syrora.MpHal.HearingInstrumentContracts.Unit("AdaptationManagerGlobal") { Properties = new Dictionary<string, object> { ["Mode"] = "Manual" } }, new Syrora.MpHal.HearingInstrumentContracts.Unit("LoggingAndLearning") { Properties = new Dictionary<string, object> { ["Config"] = "Off", ["SessionId"] = 0 } }], Programs = [] },
            BusinessData = Galmeria.Phoenix.BusinessLogic.TransformationEngine.BusinessLogicDataConverter.Serialize(new InstrumentSelectionData { SerialNumber = "20264711", InstrumentGeneration = "1.0" }, new Syrora.AudiologyService.ClinicalPatientData(), new SoftwareVersion { MajorVersion = 1 }, StrictSide.Left),
        };
        await fitting.SetDeviceDataAsync("session", port, data);
        await fitting.FlushDeviceDataAsync("session", port, Syrora.MpHal.FittingManager.FlushDeviceDataPersistanceOption.None);
        var connectionManager = host.Get<Syrora.MpHal.HIConnectionManager.IHIConnectionManager>();
        await connectionManager.DisconnectAsync("session", port);
        await connectionManager.CloseSessionAsync("session");
    }

    /// <summary>
    /// Stands for the usage-logging correlation id, whose only implementation is the WPF program's usage-logging module
    /// (174/179, not built here): any call into it fails.
    /// </summary>
    internal class WpfOnly<T> : System.Reflection.DispatchProxy
    {
        internal static T Create() => System.Reflection.DispatchProxy.Create<T, WpfOnly<T>>();

        protected override object Invoke(System.Reflection.MethodInfo targetMethod, object[] args)
        {
            throw new NotSupportedException($"{typeof(T).Name}.{targetMethod.Name}: WPF part not in the build");
        }
    }

    /// <summary>
    /// The user at the connect flow's dialogs: keeps the instrument's settings on both sides (or makes the settings choice
    /// <see cref="Source"/> names), takes the left side's programs,
    /// program names and trimmers where the two differ and keeps the other binaural conflicts as they are. Stands for 179's ConnectionModule (the detect/connect window, ISettingsDecisionCollector and
    /// ICanNotifyConnectionFlow) and IncompatibleSettingsModule (the binaural-conflict dialogs), which 174's
    /// ConnectFlowDecisionsCollector asks; both are WPF modules of the net10.0-windows part 179, not built here.
    /// </summary>
    private sealed class User : ISettingsDecisionCollector, ICanNotifyConnectionFlow, IBinauralSettingsDecisionCollector
    {
        internal SettingSelection Source { get; set; } = SettingSelection.UseInstrumentSetting;

        public Task<BinauralConflictDecision[]> Collect(string fittingSessionId, Syrora.AudiologyService.BinauralSettingsType[] conflicts) =>
            Task.FromResult(conflicts.Select(Answer).ToArray());

        /// <summary>
        /// The decision under the name 179's dialog handler gives it (IncompatibleProgramsHandler, IncompatibleProgramLabels,
        /// IncompatibleProgramSettingsBase).
        /// </summary>
        private static BinauralConflictDecision Answer(Syrora.AudiologyService.BinauralSettingsType conflict) => conflict switch
        {
            Syrora.AudiologyService.BinauralSettingsType.Program => new BinauralConflictDecision { Conflict = Syrora.AudiologyService.BinauralSettingsType.Program, Side = StrictSide.Left },
            Syrora.AudiologyService.BinauralSettingsType.ProgramLabel => new BinauralConflictDecision { Conflict = Syrora.AudiologyService.BinauralSettingsType.ProgramName, Side = StrictSide.Left },
            Syrora.AudiologyService.BinauralSettingsType.StringTrimmer => new TrimmerConflictDecision { Conflict = Syrora.AudiologyService.BinauralSettingsType.Trimmer, Side = StrictSide.Left, TrimmerPaths = [] },
            Syrora.AudiologyService.BinauralSettingsType.Matrix => new TrimmerConflictDecision { Conflict = Syrora.AudiologyService.BinauralSettingsType.MatrixTrimmer, Side = StrictSide.Left, TrimmerPaths = [] },
            _ => new BinauralConflictDecision { Conflict = conflict },
        };

        public void UserDecisionProvided(BinauralConflictDecision[] result)
        {
        }

        public Task<ConflictDecision> Collect(string fittingSessionId, ConnectionConflicts conflicts)
        {
            var decision = new ConflictDecision();
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                decision.SideDecisions.Assign(side, new SideDecision { Source = Source });
            }

            return Task.FromResult(decision);
        }

        public Task NotifyConnectionFlowStarted(string fittingSessionId, Sideable<ConnectInfo> info) => Task.CompletedTask;

        public Task NotifyConnectionFlowEnded(string fittingSessionId) => Task.CompletedTask;
    }

    /// <summary>
    /// The user at the connect flow's settings choice: a factory-new instrument's side is decided without a question (179's
    /// ConnectionConflictManager: None, the session's settings); on another side the user keeps the instrument's settings.
    /// </summary>
    private sealed class FirstFitUser : ISettingsDecisionCollector
    {
        public Task<ConflictDecision> Collect(string fittingSessionId, ConnectionConflicts conflicts)
        {
            var decision = new ConflictDecision();
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                var factoryNew = conflicts.ConnectInfo.Value(side)?.Conflicts?.Contains(ConnectConflictType.FactorySettings) == true;
                decision.SideDecisions.Assign(side, new SideDecision { Source = factoryNew ? SettingSelection.None : SettingSelection.UseInstrumentSetting });
            }

            return Task.FromResult(decision);
        }
    }

    private static InstrumentPersistenceStatus? PersistenceStatus(DeviceLayer.Managers.Tests.Host host) =>
        host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium) ? medium.ConnectionState?.Value(StrictSide.Left)?.PersistenceStatus : null;

    private static InstrumentConnectionStatus? ConnectionStatus(DeviceLayer.Managers.Tests.Host host) =>
        host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium) && medium.ConnectionState?.HasSide(StrictSide.Left) == true
            ? medium.ConnectionState.Value(StrictSide.Left)?.ConnectionStatus
            : null;

    /// <summary>
    /// The business logic (192 093 267 227 278 209 211) composed on the device layer with the wired hearing-instrument stand-in.
    /// </summary>
    internal static DeviceLayer.Managers.Tests.Host Compose(Action<IServiceCollection> moreServices = null, Dictionary<string, string[]> variants = null, Dictionary<string, Dictionary<string, string>> hipcProperties = null, Dictionary<string, object> constants = null, Action<DeviceLayer.Engines.Tests.ModelFixture> instrumentModel = null)
    {
        return new DeviceLayer.Managers.Tests.Host(services =>
        {
            new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(services);
            // The fitting software's configuration (285) over the device layer's configuration database, which also holds
            // the product models (MpConfig's services, 097).
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
            // The instruments the fitting software fits, as its start's container build (176) registers them.
            services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new Galmeria.Phoenix.Application.Bootstrapper.AllInstrumentFilterProvider());
            // The connect flow's usage-logging correlation id: its only implementation is the WPF user interface's usage-logging
            // module (179 UsageLoggingGenieModule, part 179 is net10.0-windows only, over 174's UsageLoggingModuleBase, which
            // names a namespace no part holds, Office.Error), not built here. The connect flow only constructs it (211's
            // AssignCorrelationIdAsync, its one caller, is called by nothing).
            services.AddSingleton(WpfOnly<global::Galmeria.Phoenix.BusinessLogic.DetectConnectManager.IKnowCorrelationId>.Create());
            // The serial programming medium as the detect manager names it.
            services.AddSingleton<Syrora.MpHal.MediumService.IMediumDetection>(new HearingInstrument.StandIn.WiredMediumDetection("Serial", "name=Serial;serialNo=0;"));
            // The user at the connect flow's dialogs, which 174's decision collectors ("StandardConnectFlowCollector",
            // "ConnectToSelectedFlowCollector", registered from their [Export]s) ask.
            var user = new User();
            services.AddSingleton<ISettingsDecisionCollector>(user);
            services.AddSingleton<ICanNotifyConnectionFlow>(user);
            services.AddSingleton<IBinauralSettingsDecisionCollector>(user);
            moreServices?.Invoke(services);
        }, model =>
        {
            // The fitting software's container: the business logic as the program's business-logic composition (565) loads
            // it, with the application layer's parts the business logic reports to (their exports registered by 565 too).
            // The start's bootstrapper registrations (176: Prism's event aggregator the application's (168) publishes on, the
            // view-model resolver of the UI modules' support) complete it.
            model.Container = services =>
            {
                var container = FineTuning.Tests.Composition.FittingSoftwareContainer(services, new RecordingEventBroker(), Application.Select(System.Reflection.Assembly.Load).ToArray());
                new Galmeria.Phoenix.Application.Bootstrapper.Composition.ContainerConfiguration().Configure((DryIoc.IRegistrator)container);
                return container;
            };
            global::Phoenix.BusinessLogic.Tests.ProductModels.Describe(model, constants ?? new Dictionary<string, object>(), variants ?? new Dictionary<string, string[]>(), hipcProperties: hipcProperties);
            // The instrument's hardware platform: a removable speaker with its fitting level.
            model.HardwarePlatformVariations = DeviceLayer.Engines.Tests.ModelFixture.RemovableSpeakerVariations();
            // The instrument's acoustical model key under the fitting software's name of the ear piece (HIPC.Earpiece), with the
            // parts its acoustical model prescribes: a dome, no hook, vent or tubing, the fitting level 85.
            {
                var hiid = new System.Xml.Linq.XElement(model.HiidInterface.Document);
                var mappings = new System.Xml.Linq.XElement(model.HiidMappings);
                foreach (var (name, part) in new[] { ("EarPiece", "Dome"), ("Hook", "None"), ("Vent", "None"), ("Tubing", "None"), ("FittingLevelAcoustics", "Level85") })
                {
                    hiid.Descendants("Property").Single(p => (string)p.Attribute("Name") == name && p.Attribute("Link") != null).Element("Restrictions").Add(
                        new System.Xml.Linq.XElement("Restriction", new System.Xml.Linq.XAttribute("Value", part)));
                    mappings.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == name).Element("Enumerations").Add(
                        new System.Xml.Linq.XElement("Enumeration", new System.Xml.Linq.XAttribute("ID", part), new System.Xml.Linq.XAttribute("Value", 3)));
                }

                hiid.Descendants("Property").Single(p => (string)p.Attribute("Link") == "HIPC.EarPiece").SetAttributeValue("Link", "HIPC.Earpiece");
                // The removable speaker's instrument leaves its platform's fitting level undefined (the speaker sets it).
                hiid.Descendants("Property").Single(p => (string)p.Attribute("Name") == "RemovableSpeaker").AddAfterSelf(System.Xml.Linq.XElement.Parse(
                    """<Property Name="FittingLevel" Type="String" KeyRef="K5"><Restrictions><Restriction Value="Undefined" /></Restrictions></Property>"""));
                mappings.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == "RemovableSpeaker").AddAfterSelf(System.Xml.Linq.XElement.Parse(
                    """<Variable Register="hiid.FittingIdentity.fitting_level" LinkValue="FittingLevel"><Enumerations><Enumeration ID="Undefined" Value="0" /></Enumerations></Variable>"""));
                var memoryMap = new System.Xml.Linq.XElement(model.HiidMemoryMap);
                memoryMap.Descendants("variable").Single(v => (string)v.Attribute("name") == "removable_speaker").AddAfterSelf(System.Xml.Linq.XElement.Parse(
                    """<variable name="fitting_level" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="12" extent="8" dimensions="" distances="" extents="" prototype="" />"""));
                model.HiidInterface = new() { Version = model.HiidInterface.Version, Document = hiid };
                model.HiidMappings = mappings;
                model.HiidMemoryMap = memoryMap;
            }

            // The fitting identity and wireless names in the runtime memory map, and the product registers (adaptation manager,
            // logging and learning) the fitting software stores, so the instrument can be fitted through the device layer.
            {
                var pool = model.RuntimeMemoryMap.Element("pools").Element("pool");
                pool.Element("locInfos").Add(
                    System.Xml.Linq.XElement.Parse("""<locInfo name="identity"><locator kind="nvram_fs" index="13" /></locInfo>"""),
                    System.Xml.Linq.XElement.Parse("""<locInfo name="wireless"><locator kind="nvram_fs" index="6" /></locInfo>"""));
                var hiidViews = DeviceLayer.Managers.Tests.InstrumentModel.HiidMemoryMap.Element("views").Elements("view");
                model.RuntimeMemoryMap.Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "hiid").Element("views").Add(
                    new System.Xml.Linq.XElement(hiidViews.Single(v => (string)v.Attribute("name") == "hiid").Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "FittingIdentity")));
                model.RuntimeMemoryMap.Element("views").Add(new System.Xml.Linq.XElement(hiidViews.Single(v => (string)v.Attribute("name") == "aufw_pack")));
                model.ProdRegsMap = System.Xml.Linq.XElement.Parse("""
                    <ProdRegsMap xmlns="http://www.hearing-vendor.example/Impact" Version="1.0" SchemaVersion="1.0">
                      <ConfigurationMetadata xmlns="" Version="1.0" />
                      <RestrictedVariableTypes xmlns=""><VariableType Type="Int" /><VariableType Type="String" /></RestrictedVariableTypes><ProdRegsScopes xmlns=""><ProdRegsScope Name="General" /></ProdRegsScopes>
                      <Units xmlns=""><Unit Name="AdaptationManagerGlobal" ProdRegsScope="General"><Properties><Property Name="Mode" Type="String"><Restrictions><Restriction Value="Manual" /><Restriction Value="Auto" /><Restriction Value="Pause" /></Restrictions></Property></Properties></Unit><Unit Name="LoggingAndLearning" ProdRegsScope="General"><Properties><Property Name="Config" Type="String"><Restrictions><Restriction Value="Off" /><Restriction Value="On" /></Restrictions></Property><Property Name="SessionId" Type="Int" MinValue="0" MaxValue="2000000000" /></Properties></Unit></Units>
                      <ProdRegsProgramSlots xmlns="" /><ProgramTemplateGroups xmlns="" /><ProdRegsProgramProperties xmlns="" />
                    </ProdRegsMap>
                    """);
                model.ProdRegsTransformations = new Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.ProdRegsTransformationsPackage
                {
                    PackageVersion = new Version(4, 0),
                    ScopeTranslation = new System.Xml.Linq.XElement("ProdRegsProgramSlot2RecordTable"),
                    TransformationParts = [],
                };
                model.DefaultProductionEffects = new System.Xml.Linq.XElement("DefaultProductionEffects");
            }

            // A test's own description of the instrument model (acoustics, settings map) comes last.
            instrumentModel?.Invoke(model);
        });
    }

    /// <summary>
    /// Starts the detection of a new session on the serial programming medium; gives the instrument it found.
    /// </summary>
    internal static async Task<Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument> DetectAsync(DeviceLayer.Managers.Tests.Host host)
    {
        Assert.True(host.Get<ISessionStorage>().TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData>();
            // The preferences and temporary data a session is opened with (the office persister's defaults).
            create.Session.HcpPreferences = new HcpPreferenceData();
            create.Session.TemporaryData ??= new GenericSystemData();
            create.Commit();
        }

        // A wired programmer takes time on the wire: the HAL's detection callbacks (started, then the instruments found) reach
        // the detect flow's queue as far apart as they would with one (the flow ignores instruments found before it started).
        host.Medium.TransferTime = TimeSpan.FromMilliseconds(2);
        // The detect manager as the application calls it (211's IDetectManager: it queues the start on the session's queue).
        host.Get<IDetectManager>().StartDetection(SessionId, CommunicationMedium.WiredSerial, false);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(SessionId);

        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium) && medium.DetectedInstruments?.Length > 0);

        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var detected));
        return Assert.Single((detected.DetectedInstruments ?? []).OfType<Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument>());
    }
}
