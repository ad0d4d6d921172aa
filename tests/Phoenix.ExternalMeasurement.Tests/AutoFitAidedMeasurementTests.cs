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

    /// <summary>Listens to the AutoFit screen's events: the measurement states, and a gain-adjustment warning the fitter goes on past.</summary>
    private sealed class AutoFitScreen : AbstractEventBroker
    {
        public Func<IAutoFitManager> Manager { get; set; }

        public ConcurrentQueue<string> States { get; } = new();

        public override void MeasurementStateChanged(string fittingSessionId, string measurementState, StrictSide[] sides = null) => States.Enqueue(measurementState);

        public override void AutoFitGainAdjustmentWarningOccurred(string fittingSessionId, string gainAdjustmentWarnings) => Manager().ContinueAutomaticAidedMeasurement(fittingSessionId);
    }

    /// <summary>
    /// The automatic insertion-gain adjustment run to its end: the module measures the left ear unaided (65 dB in, 70 out), then
    /// aided at 65 dB with the gain adjusted automatically (55 in, 85 out before the adjustment, 100 after). The correction is
    /// saved in the client's real-ear data, the represcription's real-ear compensation follows it, the instrument keeps its
    /// volume control, and the measurement after the adjustment is reported.
    /// </summary>
    [Fact]
    public void TheAutomaticAdjustmentSavesTheCorrectionRepresribesAndMeasuresAgain()
    {
        var screen = new AutoFitScreen();
        var (container, module, service) = AutoFitRemModuleTests.Connect(screen);
        var manager = container.Resolve<IAutoFitManager>();
        screen.Manager = () => manager;
        var failures = new Failures();
        var queue = container.Resolve<IActionQueue>();
        queue.Register(failures);
        var sessions = container.Resolve<ISessionStorage>();
        double[] Recdd() => sessions.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.GeneralUnits
            .Single(unit => unit.Name == "RealEarCompensation").VectorDouble.Single(value => value.Name == "RECDD").Value;
        var answer = service.Answer;
        var aided = new List<double[]>();
        service.Answer = (method, args) =>
        {
            // The module ends each equalization and measurement at once with its levels; each aided measurement is taken with the
            // real-ear compensation the instrument then holds.
            if (method.Name is nameof(IRemService.StartEqualization) or nameof(IRemService.StartMeasurement))
            {
                var type = method.Name == nameof(IRemService.StartEqualization) ? RemActivityType.Equalization : (RemActivityType)args[1];
                if (type == RemActivityType.AutoAidedMeasurement)
                {
                    aided.Add(Recdd());
                }

                var (input, output) = type == RemActivityType.AutoAidedMeasurement ? (55, aided.Count == 1 ? 85 : 100) : (65, 70);
                Task.Run(() => module.RemActivityStatusChanged(new RemActivityState
                {
                    ActivityType = type, ActivityStatus = RemActivityStatus.Done,
                    ActivityProgressData = new Sideable<RemData> { Left = type == RemActivityType.Equalization ? new RemData() : new RemData
                    {
                        InputLevel = 65, InputSpectrum = new Spectrum { Frequencies = [250, 8000], Values = [input, input] },
                        OutputSpectrum = new Spectrum { Frequencies = [250, 8000], Values = [output, output] },
                    } },
                }));
            }

            return answer(method, args);
        };

        manager.StartUnaidedMeasurement(SessionId, new RemMeasurementConfiguration { Side = [StrictSide.Left], MeasurementType = AutoFitMeasurementType.Unaided, InputLevels = [65] });
        Assert.True(queue.WaitForPendingActionsAsync(SessionId + "_AutoFitMeasurement").Wait(TimeSpan.FromSeconds(60)));
        manager.StartAidedMeasurement(SessionId, new RemMeasurementConfiguration
        {
            Side = [StrictSide.Left], MeasurementType = AutoFitMeasurementType.RealEar, GainAdjustmentMode = GainAdjustmentMode.AdjustAutomatically, InputLevels = [65],
        });
        // The flow runs to its end (its queued measurement is done) or fails.
        Assert.True(SpinWait.SpinUntil(() => !failures.All.IsEmpty || queue.WaitForPendingActionsAsync(SessionId + "_AutoFitMeasurement").Wait(0), TimeSpan.FromSeconds(120)));
        queue.WaitForPendingActionsAsync(SessionId).Wait();

        Assert.True(failures.All.IsEmpty, string.Join("\n", failures.All));
        var session = sessions.GetSessionForRead(SessionId);
        var correction = session.ClientData.ClinicalPatient.RealEarData.Left.Correction;
        Assert.NotEmpty(correction.Values);
        // The represcription's real-ear compensation follows the saved correction (flat over the measured band): the measurement
        // before the adjustment and the one after it.
        var shift = Assert.Single(correction.Values.Distinct());
        Assert.Equal(2, aided.Count);
        Assert.All(aided[1].Zip(aided[0], (after, before) => after - before), difference => Assert.Equal(shift, difference, 3));
        Assert.Contains(session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits, unit => unit.Name == "VolumeControlGlobal");
        var state = (AutoFitManagerState)session.TemporaryData.GetBinauralValue(nameof(AutoFitManagerState));
        Assert.NotEmpty(state.AutoFitPrintDataSnapshot.Left.AfterAdjustment);
        Assert.Contains(nameof(RemMeasurementState.Completed), screen.States.Last());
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
