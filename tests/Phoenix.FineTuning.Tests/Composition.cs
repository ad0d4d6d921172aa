using System.Reflection;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.Common.Composition.Windows;
using Galmeria.Phoenix.Composition;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// Joins the business logic the way the program does: the business-logic composition (565) registers the [Export]
/// classes of the given assemblies in the fitting software's DryIoc container, over the common (284), configuration
/// (285) and device-layer compositions.
/// </summary>
internal static class Composition
{
    /// <summary>
    /// The fitting software's container as its start builds it (DryIoc with the Microsoft DI adapter): the business logic
    /// beside the program registered by the program's business-logic composition (565's Configure), the host's
    /// services (common 284, configuration 285, MpConfig 097, the device layer) populated in; the business logic reports to
    /// the given listener. The exports of the given assemblies outside the business logic (the application layer's parts the
    /// business logic reports to) are registered by 565's RegisterExports, as the application's composition registers them.
    /// </summary>
    internal static IServiceProvider FittingSoftwareContainer(IServiceCollection services, IFittingEngineEventBroker broker, params Assembly[] application)
    {
        var container = new Container().WithDependencyInjectionAdapter();
        new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(container);
        Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration.RegisterExports(container, application);
        container.Populate(services);
        container.RegisterInstance(broker, IfAlreadyRegistered.Replace);
        return container;
    }

    /// <summary>
    /// The fitting business logic (session storage, undo/redo, trimmer engine and manager, legalizer) with the
    /// hardware-abstraction facade (227) and its save-pipeline items over the device layer, as the program composes them;
    /// no instrument is connected (the jobs that need one use ConnectedFittingSessionAsync).
    /// </summary>
    internal static IServiceProvider FittingBusinessLogic(RecordingEventBroker broker)
        => DeviceBusinessLogic(broker, new Dictionary<(string, string), System.Xml.Linq.XElement>()).Services;

    /// <summary>
    /// The fitting business logic with data logging (memory data manager, 239) joined to it.
    /// </summary>
    internal static IServiceProvider DataLoggingBusinessLogic(RecordingEventBroker broker)
        => FittingBusinessLogic(broker);

    /// <summary>
    /// The spoken notification engine (270) with the fitting business logic, MpConfig's package provider and 227's device-data
    /// update manager over the device layer.
    /// </summary>
    internal static IServiceProvider SpokenNotificationBusinessLogic(RecordingEventBroker broker)
        => FittingBusinessLogic(broker);

    /// <summary>
    /// The transfer settings engine (275) with the trimmer business logic and the prescription, program, CROS and
    /// represcribe engines it calls.
    /// </summary>
    internal static IServiceProvider TransferSettingsBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants = null)
        => TransferSettingsBusinessLogic(broker, components, variants, null);

    /// <summary>
    /// As above, with the installed instrument model's constants, production-register map and HIPC property values (the
    /// prescription of the target's programs and system reads them).
    /// </summary>
    internal static IServiceProvider TransferSettingsBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants,
        (Dictionary<string, object> Constants, System.Xml.Linq.XElement ProdRegsMap, Dictionary<string, Dictionary<string, string>> HipcProperties)? models)
        => DeviceBusinessLogic(broker, components, variants ?? new Dictionary<string, string[]>(), models).Services;

    /// <summary>
    /// The settings validation engine (269) with the trimmer business logic; the prescription engine
    /// is reached only when invalid trimmers are re-prescribed.
    /// </summary>
    internal static IServiceProvider SettingsValidationBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components)
        => DeviceBusinessLogic(broker, components).Services;

    /// <summary>
    /// The trimmer business logic with the hardware-abstraction facade (227) joined to the device layer in one
    /// container: the device layer as its programs compose it (120 + 087) on the wired hearing-instrument
    /// stand-in (see tests/DeviceLayer.Managers.Tests), the facade's managers reach the instrument through it.
    /// </summary>
    internal static DeviceLayer.Managers.Tests.Host DeviceBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components)
        => DeviceBusinessLogic(broker, components, new Dictionary<string, string[]>());

    /// <summary>
    /// As above, with the given variants in the installed product models (e.g. the program templates).
    /// </summary>
    internal static DeviceLayer.Managers.Tests.Host DeviceBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants)
        => DeviceBusinessLogic(broker, components, variants, null);

    /// <summary>
    /// As above, with the installed instrument model's constants, production-register map and HIPC property values; the given
    /// description of the instrument model (e.g. InstrumentSimulationModel.Describe, what the device simulation reads) comes last.
    /// </summary>
    internal static DeviceLayer.Managers.Tests.Host DeviceBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants,
        (Dictionary<string, object> Constants, System.Xml.Linq.XElement ProdRegsMap, Dictionary<string, Dictionary<string, string>> HipcProperties)? models,
        Action<DeviceLayer.Engines.Tests.ModelFixture> instrumentModel = null)
    {
        return new DeviceLayer.Managers.Tests.Host(services =>
        {
            new ContainerConfiguration().Configure(services);
            // The fitting software's configuration (285) over the device layer's configuration database, which also holds
            // the product models (MpConfig's services, 097) and the given component configuration documents.
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
            // The instruments the fitting software fits, as its start's container build (176) registers them.
            services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new Galmeria.Phoenix.Application.Bootstrapper.AllInstrumentFilterProvider());
        }, model =>
        {
            global::Phoenix.BusinessLogic.Tests.ProductModels.Describe(model, models?.Constants ?? new Dictionary<string, object>(), variants, components,
                models?.ProdRegsMap, models?.HipcProperties, instrumentModel);
            model.Container = services => FittingSoftwareContainer(services, broker);
        });
    }

    /// <summary>
    /// The business logic joined to the device layer, with a fitting session whose left instrument is connected
    /// (exclusive connect) in the medium connection "session" and its settings saved.
    /// </summary>
    internal static Task<DeviceLayer.Managers.Tests.Host> ConnectedFittingSessionAsync(string sessionId, Dictionary<(string, string), System.Xml.Linq.XElement> components)
        => ConnectedFittingSessionAsync(sessionId, components, new Dictionary<string, string[]>(), new RecordingEventBroker(), null);

    /// <summary>
    /// As above, with the given event broker; the session's left instrument is filled in by the given action before it is stored.
    /// </summary>
    internal static Task<DeviceLayer.Managers.Tests.Host> ConnectedFittingSessionAsync(string sessionId, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants, RecordingEventBroker broker, Action<SessionData> fill)
        => ConnectedFittingSessionAsync(sessionId, components, variants, broker, null, fill);

    /// <summary>
    /// As above; the instrument is prepared by the given action before it is connected (e.g. made a new one).
    /// </summary>
    internal static async Task<DeviceLayer.Managers.Tests.Host> ConnectedFittingSessionAsync(string sessionId, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants, RecordingEventBroker broker, Action<DeviceLayer.Managers.Tests.Host> prepare, Action<SessionData> fill)
    {
        var host = DeviceBusinessLogic(broker, components, variants);
        prepare?.Invoke(host);
        var port = await host.ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive);
        Assert.True(host.Get<Galmeria.Phoenix.BusinessLogic.SessionStorage.ISessionStorage>().TryGetOrCreateSessionForWrite(sessionId, out var create));
        using (create)
        {
            create.Session.SessionId = sessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData() };
            fill?.Invoke(create.Session);
            create.Commit();
        }

        Assert.True(host.Get<Galmeria.Phoenix.BusinessLogic.SessionStorage.IMediumConnectionStorage>().TryGetOrCreateMediumConnectionForWrite("session", out var medium));
        using (medium)
        {
            medium.Session.MediumConnectionId = "session";
            medium.Session.FittingSessionId = sessionId;
            medium.Session.ConnectionState = new Sideable<InstrumentConnectionState> { Left = new InstrumentConnectionState
            {
                CommunicationPort = port, ConnectionStatus = InstrumentConnectionStatus.Connected, PersistenceStatus = InstrumentPersistenceStatus.Persisted,
            } };
            medium.Commit();
        }

        return host;
    }

}

/// <summary>
/// Listens to the business logic's callbacks (the application's event broker listens the same way).
/// </summary>
internal sealed class RecordingEventBroker : AbstractEventBroker
{
    internal List<(string SessionId, string[] Undo, string[] Redo)> UndoRedoChanges { get; } = new();

    internal List<string> RequeriedSessions { get; } = new();

    /// <summary>The sessions whose in-situ audiogram use was cleared (the application tells the user it can not be used).</summary>
    internal List<string> InSituUseCleared { get; } = new();

    public override void UseInSituAudiogramCleared(string fittingSessionId) => InSituUseCleared.Add(fittingSessionId);

    internal List<string> ProgramEvents { get; } = new();

    /// <summary>The upgrade sessions whose bonding-list backup failed (the business logic then asks the application for the user's decision).</summary>
    internal List<string> BondingListBackupFailures { get; } = new();

    public override void BondingListBackupFailed(string upgradeSessionId, string detectId, bool rechargeable) => BondingListBackupFailures.Add(upgradeSessionId);

    /// <summary>The instruments' upgrade outcomes (side, error or the new version with the bonding-list restore status), as the business logic reports them to the application.</summary>
    internal System.Collections.Concurrent.ConcurrentQueue<(StrictSide Side, string Outcome)> Upgrades { get; } = new();

    public override void InstrumentUpgradeError(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string upgradeError) => Upgrades.Enqueue((side, upgradeError));

    public override void InstrumentUpgradeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string newVersion, string bondingListRestoreStatus) => Upgrades.Enqueue((side, $"{newVersion} {bondingListRestoreStatus}"));

    /// <summary>The programming device's firmware upgrade (its progress and its end), as the business logic reports it to the application.</summary>
    internal System.Collections.Concurrent.ConcurrentQueue<string> MediumUpgrades { get; } = new();

    public override void UpgradeFirmwareProgress(string fittingSessionId, string programmingMediumDevice, int progress) => MediumUpgrades.Enqueue($"Progress {progress}");

    public override void UpgradeFirmwareCompleted(string fittingSessionId, string programmingMediumDevice, bool result) => MediumUpgrades.Enqueue($"Completed {result}");

    public override void ProgramLinkingChanged(string fittingSessionId, bool enabled) => ProgramEvents.Add($"Linking {enabled}");

    public override void ActiveProgramChanged(string fittingSessionId, ProgramSlot activeSlotId) => ProgramEvents.Add($"Active {activeSlotId}");

    public override void UndoRedoActionsChanged(string fittingSessionId, string[] undoActions, string[] redoActions)
    {
        UndoRedoChanges.Add((fittingSessionId, undoActions, redoActions));
    }

    public override void InstrumentSettingsRequerySuggested(string fittingSessionId)
    {
        RequeriedSessions.Add(fittingSessionId);
    }

    internal List<(StrictSide Side, TechnicalMode Mode)> TechnicalModesInitialized { get; } = new();

    internal List<(string IndicatorId, string State)> IndicatorDemos { get; } = new();

    /// <summary>The spoken-notification language package updates' statuses, as the business logic reports them to the application.</summary>
    internal System.Collections.Concurrent.ConcurrentQueue<string> LanguageUpdates { get; } = new();

    public override void SpokenNotificationLanguageUpdateEvent(string fittingSessionId, string status, double progressValue) => LanguageUpdates.Enqueue(status);

    internal List<(StrictSide Side, string Risk)> FeedbackIndications { get; } = new();

    public override void FeedbackIndicatorChanged(string fittingSessionId, string riskKey, StrictSide side)
    {
        lock (FeedbackIndications)
        {
            FeedbackIndications.Add((side, riskKey));
        }
    }

    public override void IndicatorDemoStarted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
    {
        IndicatorDemos.Add((indicatorId, "started"));
    }

    public override void IndicatorDemoCompleted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
    {
        IndicatorDemos.Add((indicatorId, "completed"));
    }

    public override void TechnicalMeasurementInitialized(string fittingSessionId, StrictSide side, TechnicalMode mode)
    {
        TechnicalModesInitialized.Add((side, mode));
    }
}
