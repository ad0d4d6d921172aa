using System.Collections.Concurrent;
using System.Net;
using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;
using Galmeria.Phoenix.HardwareAbstraction.Composition;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// Real-ear measurement through the measurement-device manager (290) as the hardware-abstraction
/// registrations (292) compose it, against the simulated measurement equipment on the address of the
/// GALLAVIA_EQUIPMENT_ADDRESS setting (127.0.0.1 when unset). The test takes the place of the
/// external-measurement manager (214) that receives the device callbacks.
/// </summary>
public class ExternalMeasurementTests
{
    [Fact]
    public void Real_ear_measurement_on_the_simulated_equipment_reports_its_results()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var callback = new DeviceCallback();
        var manager = Compose(callback);

        manager.OpenSession("clfs");
        manager.Connect("clfs", new LaunchConfiguration { Address = address, MaxSPL = 0 });
        Assert.True(SpinWait.SpinUntil(() => callback.States.Contains(ConnectionState.Connected), TimeSpan.FromSeconds(30)), string.Join(",", callback.States));
        manager.SetDeviceConfiguration("clfs", new DeviceConfiguration
        {
            MeasurementMode = MeasurementMode.OnEar,
            Rationale = RationaleId.NalNl2,
            StimulusId = StimulusId.SpeechWbCarrot,
            RECDSource = RECDSource.VerifitPredicted,
            SetupConfiguration = new SetupConfiguration
            {
                ClientAgeInMonths = 600,
                ClientAudiogram = new Sideable<AudiogramSetup>
                {
                    Left = new AudiogramSetup { Ac = new Spectrum { Frequencies = [250, 500, 1000, 2000, 4000], Values = [20, 30, 40, 50, 60] } },
                    Right = new AudiogramSetup { Ac = new Spectrum { Frequencies = [250, 500, 1000, 2000, 4000], Values = [20, 30, 40, 50, 60] } },
                },
                InstrumentStyle = new Sideable<string> { Left = "HIPC.Style.MiniRite", Right = "HIPC.Style.MiniRite" },
                EquivalentVentDiameter = new Sideable<double> { Left = 3, Right = 3 },
                Earpiece = new Sideable<string> { Left = "HIPC.Earpiece.OpenDome", Right = "HIPC.Earpiece.OpenDome" },
                EarpieceType = new Sideable<string> { Left = "HIPC.Earpiece.Type.Dome", Right = "HIPC.Earpiece.Type.Dome" },
                SupportedLevels = [LevelId.Avg65],
                SupportedMpoTargets = [],
            },
        });
        manager.StartMeasurement("clfs", new MeasurementComposition { InputLevels = new Sideable<LevelId[]> { Left = [LevelId.Avg65] } });

        Assert.True(SpinWait.SpinUntil(() => !callback.Finished.IsEmpty || !callback.Errors.IsEmpty, TimeSpan.FromSeconds(60)), "no measurement result");
        Assert.True(callback.Errors.IsEmpty, string.Join(", ", callback.Errors.Select(e => e.Value + " " + e.ErrorDetails)));
        var measurements = Assert.Single(callback.Finished);
        Assert.NotEmpty(measurements);
        manager.Disconnect("clfs");
    }

    [Fact]
    public void Connecting_where_no_equipment_answers_reports_a_failed_connection()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        var callback = new DeviceCallback();
        var manager = Compose(callback);

        manager.OpenSession("clfs");
        manager.Connect("clfs", new LaunchConfiguration { Address = address, MaxSPL = 0 });

        Assert.True(SpinWait.SpinUntil(() => callback.States.Contains(ConnectionState.Failed), TimeSpan.FromSeconds(60)), string.Join(",", callback.States));
        Assert.DoesNotContain(ConnectionState.Connected, callback.States);
    }

    /// <summary>
    /// The measurement-device manager as 292's registrations compose it; the callback stands for 214's.
    /// </summary>
    private static IClfsDeviceManager Compose(IDeviceCallback callback)
    {
        var container = new Container();
        new ContainerConfiguration().Configure(container);
        container.RegisterInstance<IDeviceCallback>(callback);
        container.RegisterDelegate<IActionQueue>(() => new Galmeria.Phoenix.BusinessLogic.ActionQueue.ActionQueue(null), Reuse.Singleton);
        return container.Resolve<IClfsDeviceManager>();
    }

    private sealed class DeviceCallback : IDeviceCallback
    {
        public ConcurrentQueue<ConnectionState> States { get; } = new();

        public ConcurrentQueue<MeasurementOutput[]> Finished { get; } = new();

        public ConcurrentQueue<ExecutionResult> Errors { get; } = new();

        public void ConnectionChanged(string clfsSessionId, ConnectionState connectionState) => States.Enqueue(connectionState);

        public void MeasurementFinished(string clfsSessionId, MeasurementComposition measurementComposition, MeasurementOutput[] measurements, DeviceSetup deviceSetup) => Finished.Enqueue(measurements);

        public void DeviceErrorOccurred(string clfsSessionId, ExecutionResult executionResult) => Errors.Enqueue(executionResult);

        public void MuteInstrument(string clfsSessionId, StrictSide side, Action callback) => callback();

        public void UnmuteInstrument(string clfsSessionId, StrictSide side, Action callback) => callback();

        public void ProgressChanged(string clfsSessionId, int progress) { }
        public void LiveProgressCurvesChanged(string clfsSessionId, MeasurementBase[] progress) { }
        public void MeasurementStopped(string clfsSessionId) { }
        public void MeasurementStarted(string clfsSessionId) { }
        public void EqualizeStarted(string clfsSessionId) { }
        public void EqualizeFinished(string clfsSessionId) { }
        public void TargetsCalculated(string clfsSessionId, MeasurementOutput[] results) { }
        public void AudiometricDataCalculated(string clfsSessionId, MeasurementOutput[] results) { }
        public void DeviceConfigurationChanged(string clfsSessionId) { }
        public void DeviceUncalibrated(string clfsSessionId, MeasurementMode mode, StrictSide[] uncalibratedSides) { }
        public void DeviceConfigurationRequired(string clfsSessionId) { }
        public void BinauralSoundFieldAssistRequired(string clfsSessionId) { }
        public void BinauralSoundFieldAssistPerformed(string clfsSessionId) { }
        public void ProbeGuideOpened(string clfsSessionId) { }
        public void ProbeGuideClosed(string clfsSessionId) { }
        public void StopProbeGuideMeasurementStatusChanged(string clfsSessionId, bool waitingForOperationFinish) { }
        public void ProbeGuideMeasurementStatusChanged(string clfsSessionId, Sideable<bool> isMeasuring) { }
        public void NetworkAddressTestCompleted(UriHostNameType inputAddrType, string inputAddr) { }
        public void NetworkAddressTestDeviceFound(UriHostNameType inputAddrType, string inputAddr, IPHostEntry resultHostEntry) { }
    }
}
