using System.Collections.Concurrent;
using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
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
        var (container, _, service) = StartLeftAidedMeasurement();
        var start = service.Calls.First(c => c.Name == nameof(IRemService.StartMeasurement)).Args;
        Assert.Equal([StrictSide.Left], (IEnumerable<StrictSide>)start[0]);
        Assert.Equal(RemActivityType.AutoAidedMeasurement, start[1]);
        Assert.Equal(65, start[3]);
        // The AutoFit screen's stop command: the left side is being measured; the stop reaches the module.
        var manager = container.Resolve<IAutoFitManager>();
        Assert.Equal([StrictSide.Left], manager.CanStopAidedMeasurement(SessionId));
        manager.StopMeasurement(SessionId);
        Assert.True(SpinWait.SpinUntil(() => service.Calls.Any(c => c.Name == nameof(IRemService.StopMeasurement)), TimeSpan.FromSeconds(30)));
    }

    /// <summary>
    /// The module reports the aided measurement done: the left side's print snapshot holds the insertion gain the response
    /// engine computes for the fitted program at each standard input level.
    /// </summary>
    [Fact]
    public void AFinishedInsertionGainMeasurementGivesItsPrintSnapshot()
    {
        var (container, module, _) = StartLeftAidedMeasurement();

        module.RemActivityStatusChanged(new RemActivityState
        {
            ActivityType = RemActivityType.AutoAidedMeasurement, ActivityStatus = RemActivityStatus.Done,
            ActivityProgressData = new Sideable<RemData> { Left = new RemData { InputLevel = 65 } },
        });
        container.Resolve<IActionQueue>().WaitForPendingActionsAsync(SessionId).Wait();

        var state = (AutoFitManagerState)container.Resolve<ISessionStorage>().GetSessionForRead(SessionId).TemporaryData.GetBinauralValue(nameof(AutoFitManagerState));
        Assert.NotEmpty(state.AutoFitPrintDataSnapshot.Left.AfterAdjustment);
    }

    /// <summary>
    /// An automatic insertion-gain adjustment: the module measures the left ear's aided response at 65 dB before the
    /// adjustment; the AutoFit engine gives that response (its input and output) as AutoFit's calculator asks for it to
    /// compute the correction.
    /// </summary>
    [Fact]
    public void TheAutomaticAdjustmentFindsTheResponseMeasuredBeforeIt()
    {
        var (container, module, _) = StartLeftAidedMeasurement(GainAdjustmentMode.AdjustAutomatically);
        module.RemActivityStatusChanged(new RemActivityState
        {
            ActivityType = RemActivityType.AutoAidedMeasurement, ActivityStatus = RemActivityStatus.Done,
            ActivityProgressData = new Sideable<RemData> { Left = new RemData
            {
                InputLevel = 65, InputSpectrum = new Spectrum { Frequencies = [250, 8000], Values = [55, 55] },
                OutputSpectrum = new Spectrum { Frequencies = [250, 8000], Values = [85, 85] },
            } },
        });
        container.Resolve<IActionQueue>().WaitForPendingActionsAsync(SessionId).Wait();

        var response = Assert.Single(container.Resolve<IAutoFitEngine>().GetAidedInsertionGainCurves(
            container.Resolve<ISessionStorage>().GetSessionForRead(SessionId), new AutoFitCurveDefinition(StrictSide.Left, [65], AutoFitAidedCurveType.Response)));
        Assert.Equal(30, response.RemOutput.Values.GetValue(1000) - response.RemInput.MainSignal.Values.GetValue(1000), 3);
    }

    /// <summary>
    /// Connects AutoFit to the recorded module (insertion gain), whose REM service ends each equalization at once, and
    /// starts the aided measurement of the left side at 65 dB (its gain adjusted manually unless told); returns once it
    /// reaches the module.
    /// </summary>
    private static (IContainer Container, IRemServiceCallback Module, Recorder<IRemService> Service) StartLeftAidedMeasurement(
        GainAdjustmentMode adjustment = GainAdjustmentMode.AdjustManually)
    {
        var (container, module, service) = AutoFitRemModuleTests.Connect(new NoListener());
        var failures = new Failures();
        container.Resolve<IActionQueue>().Register(failures);
        // The module's REM service ends each equalization at once.
        var answer = service.Answer;
        service.Answer = (method, args) =>
        {
            if (method.Name == nameof(IRemService.StartEqualization))
            {
                Task.Run(() => module.RemActivityStatusChanged(new RemActivityState
                {
                    ActivityType = RemActivityType.Equalization, ActivityStatus = RemActivityStatus.Done,
                    ActivityProgressData = new Sideable<RemData> { Left = new RemData() },
                }));
            }

            return answer(method, args);
        };
        var manager = container.Resolve<IAutoFitManager>();
        manager.StartAidedMeasurement(SessionId, new RemMeasurementConfiguration
        {
            Side = [StrictSide.Left], MeasurementType = AutoFitMeasurementType.RealEar, GainAdjustmentMode = adjustment, InputLevels = [65],
        });

        Assert.True(SpinWait.SpinUntil(() => service.Calls.Any(c => c.Name == nameof(IRemService.StartMeasurement)), TimeSpan.FromSeconds(30)),
            string.Join("\n", service.Calls.Select(c => c.Name).Concat(failures.All.Select(e => e.ToString()))));
        return (container, module, service);
    }
}
