using System.Collections.Concurrent;
using System.Reflection;
using Galmeria.Phoenix;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;
using Himsa.IMC2.DataDefinitions;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// The Noah REM module's side of the hardware abstraction (294): its REM system manager with its session storages, the
/// module's REM service and the IMC2 service over the module's client; the module itself (Noah's IMC server) is not
/// here, so the module controller and the client answer as recorded test doubles.
/// </summary>
public class NoahRemActivityTests
{
    /// <summary>Records the calls made on <typeparamref name="T"/>, keeps the event handlers added and answers with <see cref="Answer"/>.</summary>
    public class Recorder<T> : DispatchProxy where T : class
    {
        public ConcurrentQueue<(string Name, object[] Args)> Calls { get; } = new();
        public Func<MethodInfo, object[], object> Answer { get; set; }

        public static (T Proxy, Recorder<T> Recorder) Create()
        {
            var proxy = DispatchProxy.Create<T, Recorder<T>>();
            return (proxy, (Recorder<T>)(object)proxy);
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Enqueue((method.Name, args));
            if (Answer?.Invoke(method, args) is { } answer) return answer;
            if (method.ReturnType == typeof(Task)) return Task.CompletedTask;
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    /// <summary>
    /// AutoFit's tube calibration (214 CalibrationCore: a Measurement with the Measurement signal), its in-situ speech
    /// mapping with REM (PerformMeasurementStep: SpeechMappingWithRem with speech) and its equalization (EqualizationStep:
    /// a Test with the instrument's own signal) start the module's tube calibration, measurement and equalization, and
    /// stop them again; so do PerformMeasurementStep's unaided measurement, probe microphone calibration
    /// (ReferenceMicrophoneCalibration), loudspeaker calibration (Calibration) and RECD (without a signal of the system's own).
    /// </summary>
    [Fact]
    public void AutoFitsActivitiesStartAndStopOnTheNoahRemModule()
    {
        var (remService, service) = Recorder<IRemService>.Create();
        var (factory, factoryRecorder) = Recorder<IModuleControllerFactory>.Create();
        var (controller, controllerRecorder) = Recorder<IModuleController>.Create();
        controllerRecorder.Answer = (method, _) => method.Name == "get_RemService" ? remService : null;
        IRemServiceCallback session = null;
        factoryRecorder.Answer = (method, args) => { session = (IRemServiceCallback)args[0]; return controller; };
        var manager = new RemSystemManagerImplementation(new RemSessionStorage(), new RemLaunchSessionStorage(), factory, new TimerProvider());
        manager.OpenSession("rem", Recorder<IRemSystemCallback>.Create().Proxy);
        manager.Connect("rem", new RemLaunchConfiguration { RemModuleId = "noah-rem" });
        session.RemSystemStatusChanged(new RemSystemState { RemConnectionStatus = RemConnectionStatus.REM_CONNECTED });

        var left = new[] { StrictSide.Left };
        foreach (var (type, signal) in new[] { (RemActivityType.Measurement, SignalType.Measurement), (RemActivityType.SpeechMappingWithRem, SignalType.SPEECH), (RemActivityType.Test, SignalType.OnAid),
            (RemActivityType.UnAidedMeasurement, SignalType.NONE), (RemActivityType.ReferenceMicrophoneCalibration, SignalType.NONE), (RemActivityType.Calibration, SignalType.NONE), (RemActivityType.Recd, SignalType.NONE) })
        {
            manager.StartRemActivity("rem", new RemActivityConfiguration { ActivitySide = left, ActivityType = type, SignalType = signal, InputLevel = 65 });
            manager.StopRemActivity("rem");
        }

        Assert.Equal(
            new[] { "StartTubeCalibration", "StopTubeCalibration", "StartMeasurement", "StopMeasurement", "StartEqualization", "StopEqualization",
                "StartMeasurement", "StopMeasurement", "StartTubeCalibration", "StopTubeCalibration", "StartEqualization", "StopEqualization", "StartMeasurement", "StopMeasurement" },
            service.Calls.Select(c => c.Name).Where(n => n.StartsWith("Start") || n.StartsWith("Stop")));
    }

    /// <summary>
    /// A failed IMC2 command during a tube calibration (the signal list the module does not give) reaches the module's REM
    /// service as the IMC2 service's custom-command error, stops the tube calibration and is reported to the REM session with its
    /// category.
    /// </summary>
    [Fact]
    public void AFailedImc2CommandReportsItsErrorCategory()
    {
        var (client, clientRecorder) = Recorder<IIMCControlClient>.Create();
        clientRecorder.Answer = (method, _) => method.Name == nameof(IIMCControlClient.GetCSignals) ? IMC2RetParam.NotSupported_2 : null;
        using var remService = new IMC2RemService(new IMC2Service(client), new RemProgressDataConverter(new IMC2JsonExtractor()));
        var (callback, callbacks) = Recorder<IRemServiceCallback>.Create();
        remService.Subscribe(callback);
        remService.StartTubeCalibration(new[] { StrictSide.Left });

        Assert.Empty(remService.GetCSignals());

        var error = Assert.Single(callbacks.Calls, c => c.Name == nameof(IRemServiceCallback.ErrorOccurred));
        Assert.Equal(RemErrorCategory.Other, ((RemErrorDescriptor)error.Args[0]).Category);
        Assert.Contains(clientRecorder.Calls, c => c.Name == nameof(IIMCControlClient.StopMeasurement) && Equals(c.Args[0], StopMeasurementParameter.StopTubeCalibration));
    }

    /// <summary>The speech stimuli AutoFit measures with are the module's speech signal; its other signals are of no type the module knows.</summary>
    [Fact]
    public void AutoFitsSignalsConvertToTheModulesSignalTypes()
    {
        Assert.Equal(
            new[] { TSignalType.REAR_SPEECH, TSignalType.REAR_SPEECH, TSignalType.Unknown, TSignalType.Unknown },
            new[] { SignalType.SPEECH, SignalType.SPEECH_LP1000MAX, SignalType.None, SignalType.OnAid }.Select(HimsaConverter.ToTSignalType));
    }
}
