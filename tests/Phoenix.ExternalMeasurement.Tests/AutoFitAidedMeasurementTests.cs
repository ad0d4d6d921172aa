using System.Collections.Concurrent;
using DryIoc;
using Galmeria.Phoenix;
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

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// The AutoFit aided real-ear measurement (the measurement 174's AidedMeasurementCore starts) through the AutoFit manager
/// (214) and the REM system manager (294) as the program's start composes them, on the fitted session of
/// <see cref="ExternalMeasurementTests"/>. AutoFit's REM system is the Noah REM module, which is not here: its controller
/// and REM service are recorded test doubles (as in <see cref="NoahRemActivityTests"/>) that end each equalization.
/// </summary>
public class AutoFitAidedMeasurementTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    private sealed class Failures : IActionQueueCallback
    {
        public ConcurrentQueue<Exception> All { get; } = new();

        public void UnhandledException(string context, Exception exception) => All.Enqueue(exception);
    }

    [Fact]
    public void TheAidedMeasurementStartsAMeasurementOnTheRemModule()
    {
        var container = ExternalMeasurementTests.ComposeContainer(new NoListener());
        var failures = new Failures();
        container.Resolve<IActionQueue>().Register(failures);
        IRemServiceCallback module = null;
        // The module's REM service: it ends each equalization at once and offers no custom commands or tube calibration.
        var (remService, service) = Recorder<IRemService>.Create();
        service.Answer = (method, _) =>
        {
            if (method.Name == nameof(IRemService.StartEqualization))
            {
                Task.Run(() => module.RemActivityStatusChanged(new RemActivityState
                {
                    ActivityType = RemActivityType.Equalization, ActivityStatus = RemActivityStatus.Done,
                    ActivityProgressData = new Sideable<RemData> { Left = new RemData() },
                }));
            }

            return method.Name switch
            {
                nameof(IRemService.Discovery) => Array.Empty<string>(),
                nameof(IRemService.RequestCalibration) => new Sideable<RemCalibration>(),
                _ => null,
            };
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
        manager.OpenSession(SessionId, RemProcedure.InsertionGain);
        manager.Connect(SessionId, new RemModuleConfiguration { ModuleId = "1", ModuleName = "REM", MaxSPL = 120 }, RemProcedure.InsertionGain);
        Assert.True(SpinWait.SpinUntil(() => module != null, TimeSpan.FromSeconds(30)), string.Join("\n", failures.All));
        module.RemSystemStatusChanged(new RemSystemState { RemConnectionStatus = RemConnectionStatus.REM_CONNECTED });
        manager.StartAidedMeasurement(SessionId, new RemMeasurementConfiguration
        {
            Side = [StrictSide.Left], MeasurementType = AutoFitMeasurementType.RealEar, GainAdjustmentMode = GainAdjustmentMode.AdjustManually, InputLevels = [65],
        });

        Assert.True(SpinWait.SpinUntil(() => service.Calls.Any(c => c.Name == nameof(IRemService.StartMeasurement)), TimeSpan.FromSeconds(30)),
            string.Join("\n", service.Calls.Select(c => c.Name).Concat(failures.All.Select(e => e.ToString()))));
        var start = service.Calls.First(c => c.Name == nameof(IRemService.StartMeasurement)).Args;
        Assert.Equal([StrictSide.Left], (IEnumerable<StrictSide>)start[0]);
        Assert.Equal(RemActivityType.AutoAidedMeasurement, start[1]);
        Assert.Equal(65, start[3]);
        // The AutoFit screen's stop command: the left side is being measured; the stop reaches the module.
        Assert.Equal([StrictSide.Left], manager.CanStopAidedMeasurement(SessionId));
        manager.StopMeasurement(SessionId);
        Assert.True(SpinWait.SpinUntil(() => service.Calls.Any(c => c.Name == nameof(IRemService.StopMeasurement)), TimeSpan.FromSeconds(30)));
    }
}
