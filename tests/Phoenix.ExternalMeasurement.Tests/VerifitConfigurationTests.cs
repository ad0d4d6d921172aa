/*
 * Drives the Verifit manager against an equipment server that each test starts itself. Each test
 * opens the session, connects, and waits for the broker's Connected event. It then applies a
 * device setup and reads back the measurement mode that the device manager holds for the session.
 * Each test disconnects before its equipment server is disposed at the end of the method.
 */
using System.Net;
using DryIoc;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using IClfsDeviceManager = Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.IClfsDeviceManager;
using MeasurementMode = Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.MeasurementMode;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale;

namespace Phoenix.ExternalMeasurement.Tests;

public partial class ExternalMeasurementTests
{
    /// <summary>
    /// The Verifit screen's setup for a client whose RECD is not measured (the tests' client: predicted) with the RECD source
    /// the manager gives by default: the setup reaches the equipment (here its test-box mode).
    /// </summary>
    [Fact]
    public void The_verifit_is_configured_for_a_client_with_no_measured_recd()
    {
        // The environment variable picks the equipment's address, and that one string is both
        // parsed for the server and passed to Connect, so both ends use the same address.
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var broker = new RecordingEventBroker();
        IClfsDeviceManager device = null;
        // The callback keeps the container's device manager, so the mode can be read once the
        // setup has been applied.
        var (manager, queue, _) = Compose(broker, container => device = container.Resolve<IClfsDeviceManager>());
        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        // Connect's outcome is awaited through the recorded events, polled for up to 30 seconds;
        // on timeout the failure message lists every event seen.
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Contains("Connected"), TimeSpan.FromSeconds(30)), string.Join(",", broker.Events));

        // The RECD source is the manager's default for this session rather than a fixed value, so
        // the setup carries whatever the manager offers.
        var source = manager.GetDefaultRECDSource(SessionId);
        Run(queue, () => manager.SetDeviceSetup(SessionId, new VerifitConfiguration
        {
            MeasurementMethod = MeasurementMethod.TestBox, Rationale = new Rationale { Key = "NalNl2" }, Stimulus = new Stimulus { Key = "SpeechWbCarrot" }, RECDSource = source,
        }));

        // The device session is looked up by the session id with the "Clfs." prefix.
        Assert.Equal(MeasurementMode.TestBox, device.GetMeasurementMode("Clfs." + SessionId));
        Run(queue, () => manager.Disconnect(SessionId));
    }

    /// <summary>
    /// Each measurement method the Verifit screen offers (each once) sets the equipment up in a mode of its own, the screen
    /// finds the method's stimuli by it, and the manual levels of the method list the MPO level.
    /// </summary>
    [Fact]
    public void Every_measurement_method_offered_configures_and_lists_the_mpo_level()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var broker = new RecordingEventBroker();
        IClfsDeviceManager device = null;
        var (manager, queue, _) = Compose(broker, container => device = container.Resolve<IClfsDeviceManager>());
        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Contains("Connected"), TimeSpan.FromSeconds(30)), string.Join(",", broker.Events));

        var stimuli = manager.GetMeasurementStimuli(SessionId);
        var modes = new List<MeasurementMode>();
        foreach (var method in manager.GetMeasurementMethods(SessionId))
        {
            // First throws if the stimuli list has no entry for a method, or that entry has no
            // stimulus, failing the test at that method.
            var stimulus = stimuli.First(s => s.MeasurementMethod == method).Stimulus.First();
            Run(queue, () => manager.SetDeviceSetup(SessionId, new VerifitConfiguration
            {
                MeasurementMethod = method, Rationale = new Rationale { Key = "NalNl2" }, Stimulus = stimulus, RECDSource = RECDSource.VerifitPredicted,
            }));
            // Modes are collected per method so that their order can be checked after the loop.
            modes.Add(device.GetMeasurementMode("Clfs." + SessionId));
            Assert.Contains(manager.GetLevels(SessionId, method, stimulus, MeasurementType.Manual), level => level.Key == "Mpo");
        }

        // Exactly two methods are expected, on-ear before test box; any extra method or another
        // order fails here.
        Assert.Equal([MeasurementMode.OnEar, MeasurementMode.TestBox], modes);
        Assert.DoesNotContain(broker.Events, e => e.StartsWith("Error"));
        Run(queue, () => manager.Disconnect(SessionId));
    }
}
