using System.Collections.Concurrent;
using System.Text.Json;
using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using static Phoenix.ExternalMeasurement.Tests.NoahRemActivityTests;
using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.AutoFitPrintData;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// The AutoFit manager (214) as the program's start composes it, connected in the insertion-gain procedure to the Noah REM
/// module's side (294) on the fitted session of <see cref="ExternalMeasurementTests"/>; the module's controller and REM
/// service are recorded test doubles (as in <see cref="NoahRemActivityTests"/>).
/// </summary>
public class AutoFitRemModuleTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class CapabilityListener : AbstractEventBroker
    {
        public ConcurrentQueue<(AutoFitCapability Capability, AutoFitCapabilityValue Value)> Changes { get; } = new();

        public override void AutoFitCapabilityStatusChanged(string fittingSessionId, AutoFitCapability capability, AutoFitCapabilityValue newValue) =>
            Changes.Enqueue((capability, newValue));
    }

    /// <summary>
    /// The module's capabilities reported on connect reach AutoFit; the AutoFit screens' capability questions answer: whether both sides can be measured at once (174's aided
    /// measurement), whether the REM module limits to the max SPL (179's max-SPL-exceeded message: the module's answer to
    /// the max sound level AutoFit sets). The module's reports on that limit, on a refused MPO measurement (179's manual
    /// aided measurement drops its MPO level) and on a refused target curve reach the AutoFit screens.
    /// </summary>
    [Fact]
    public void TheRemModulesCapabilitiesReachTheAutoFitScreens()
    {
        var listener = new CapabilityListener();
        var (container, module, _) = Connect(listener);
        var manager = container.Resolve<IAutoFitManager>();
        // On connect the module reports its speech-mapping and tube calibrations (neither offered here).
        Assert.Equal([(AutoFitCapability.CalibrationMeasurement, AutoFitCapabilityValue.NotAvailable), (AutoFitCapability.CalibrationMeasurement, AutoFitCapabilityValue.NotAvailable)],
            listener.Changes.Where(c => c.Capability == AutoFitCapability.CalibrationMeasurement));

        Assert.Equal(AutoFitCapabilityValue.Undefined, manager.GetAutoFitCapabilityValue(SessionId, AutoFitCapability.TwoSimultaneousMeasurements));
        module.RemCapabilityStatusChanged(RemCapability.MaxSoundLevel, RemCapabilityValue.Supported);
        module.RemCapabilityStatusChanged(RemCapability.Mpo, RemCapabilityValue.Unsupported);
        module.RemCapabilityStatusChanged(RemCapability.SetCustomTargetCurve, RemCapabilityValue.Unsupported);

        Assert.Equal(AutoFitCapabilityValue.Supported, manager.GetAutoFitCapabilityValue(SessionId, AutoFitCapability.IsRemDeliveredMaxSplLimitSupported));
        Assert.True(SpinWait.SpinUntil(() => listener.Changes.Count(c => c.Capability is not (AutoFitCapability.ProbeGuide or AutoFitCapability.CalibrationMeasurement)) == 3, TimeSpan.FromSeconds(30)), string.Join(",", listener.Changes));
        Assert.Equal(
            [(AutoFitCapability.MaxSPL, AutoFitCapabilityValue.Supported), (AutoFitCapability.AidedMpoMeasurement, AutoFitCapabilityValue.Unsupported),
                (AutoFitCapability.SetTargetCurve, AutoFitCapabilityValue.NotSupported)],
            listener.Changes.Where(c => c.Capability is not (AutoFitCapability.ProbeGuide or AutoFitCapability.CalibrationMeasurement)));
    }

    /// <summary>
    /// Finishing AutoFit with the insertion-gain results applied on the left records the AutoFit data-collected usage event
    /// (the usage logging keeping the events the business logic's event lists whitelist, as 174's usage logging module
    /// sets it up), with one row for each measured level of the print data: the soft, the 65 dB and the loud level.
    /// </summary>
    [Fact]
    public void FinishingAnInsertionGainAutoFitRecordsItsCollectedData()
    {
        var (container, _, _) = Connect(new CapabilityListener());
        var directory = StartUsageLogging(container);
        var measured = new Spectrum { Frequencies = [500, 1000], Values = [60, 62] };
        Assert.True(container.Resolve<ISessionStorage>().TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            write.Session.ClientData.ClinicalPatient.AutoFitPrintData = new Sideable<AutoFitPrintData>
            {
                Left = new AutoFitPrintData
                {
                    REAGInputLevelLow = 55, REAGMeasuredLowOutput = measured, REAGInputLevel = 65, REAGMeasuredOutput = measured,
                    REAGInputLevelHigh = 80, REAGMeasuredHighOutput = measured,
                },
            };
            write.Session.ClientData.ClinicalPatient.RealEarData = new Sideable<RealEarData> { Left = new RealEarData { Correction = measured } };
            write.Commit();
        }

        container.Resolve<IAutoFitManager>().FinishAutoFit(SessionId, new Sideable<bool> { Left = true }, new Sideable<bool> { Left = false });

        var collected = JsonDocument.Parse(Assert.Single(SavedUsageEvents(directory), text => text.Contains("AutoFitDataCollectedEvent"))).RootElement;
        Assert.Equal([55, 65, 80], collected.GetProperty("AutoFitLoggingData").EnumerateArray().Select(row => row.GetProperty("InputLevel").GetInt32()));
    }

    /// <summary>
    /// Starts the usage logging keeping the events the business logic's event lists whitelist (as 174's usage logging
    /// module sets it up), saving into a new directory, which it returns.
    /// </summary>
    internal static string StartUsageLogging(IContainer container)
    {
        var directory = Path.Combine(Path.GetTempPath(), "autofit-usage-" + Guid.NewGuid().ToString("N"));
        container.Resolve<IApplicationUsageLogging>().Initialize(
            new AnalyticsConfiguration(Guid.NewGuid(), null, "Phoenix", "1.0", "Windows", "brand", "market", directory, 10, false,
                container.ResolveMany<IListKnownGodzillaEvents>().SelectMany(events => events.GetWhitelistedEvents()).ToList()), "DK");
        return directory;
    }

    /// <summary>The usage events saved into the directory, which is then removed.</summary>
    internal static List<string> SavedUsageEvents(string directory)
    {
        var saved = Directory.GetFiles(directory, "*.json", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
        Directory.Delete(directory, true);
        return saved;
    }

    /// <summary>
    /// Connects the composed AutoFit manager to the recorded module (its REM service offers no custom commands or tube
    /// calibration, nor target definitions) in the procedure (insertion gain unless told) and, once the module is activated, reports it connected.
    /// </summary>
    internal static (IContainer Container, IRemServiceCallback Module, Recorder<IRemService> Service) Connect(IFittingEngineEventBroker broker, RemProcedure procedure = RemProcedure.InsertionGain)
    {
        var container = ExternalMeasurementTests.ComposeContainer(broker, airConduction: true);
        IRemServiceCallback module = null;
        var (remService, service) = Recorder<IRemService>.Create();
        service.Answer = (method, _) => method.Name switch
        {
            nameof(IRemService.Discovery) => Array.Empty<string>(),
            nameof(IRemService.RequestCalibration) => new Sideable<RemCalibration>(),
            nameof(IRemService.GetRemTargetInfo) => new RemTargetInfo(),
            _ => null,
        };
        var (controller, controllerRecorder) = Recorder<IModuleController>.Create();
        controllerRecorder.Answer = (method, _) => method.Name == "get_RemService" ? remService : method.Name == nameof(IModuleController.Activate) ? ModuleActivationStatus.Activated : null;
        var (factory, factoryRecorder) = Recorder<IModuleControllerFactory>.Create();
        factoryRecorder.Answer = (_, args) => { module = (IRemServiceCallback)args[0]; return controller; };
        container.RegisterInstance(factory, IfAlreadyRegistered.Replace);
        Assert.True(container.Resolve<ISessionStorage>().TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            write.Session.TemporaryData = new GenericSystemData();
            write.Commit();
        }

        var manager = container.Resolve<IAutoFitManager>();
        manager.OpenSession(SessionId, procedure);
        manager.Connect(SessionId, new RemModuleConfiguration { ModuleId = "1", ModuleName = "REM", MaxSPL = 120 }, procedure);
        // The module is activated once its REM service and launch configuration are on the session, which its connect reads.
        Assert.True(SpinWait.SpinUntil(() => controllerRecorder.Calls.Any(c => c.Name == nameof(IModuleController.Activate)), TimeSpan.FromSeconds(30)));
        module.RemSystemStatusChanged(new RemSystemState { RemConnectionStatus = RemConnectionStatus.REM_CONNECTED });
        container.Resolve<IActionQueue>().WaitForPendingActionsAsync(SessionId).Wait();
        return (container, module, service);
    }
}
