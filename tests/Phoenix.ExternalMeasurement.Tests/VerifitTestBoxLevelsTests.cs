/*
 * Runs a full manual test-box measurement on a started equipment server. After connecting and
 * applying a test-box setup, every level the manager offers for the stimulus, the MPO level
 * included, is measured on the left side. Each level's key must then appear among the left results
 * with a non-empty spectrum.
 */
using System.Net;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale;

namespace Phoenix.ExternalMeasurement.Tests;

public partial class ExternalMeasurementTests
{
    /// <summary>
    /// A manual measurement in the test box at every level the Verifit screen is offered for the stimulus, the MPO level
    /// among them: each is measured on the equipment and its curve is kept under the level's key.
    /// </summary>
    [Fact]
    public void Every_manual_level_the_test_box_offers_is_measured_with_its_curve()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var broker = new RecordingEventBroker();
        var (manager, queue, _) = Compose(broker);
        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Contains("Connected"), TimeSpan.FromSeconds(30)), string.Join(",", broker.Events));
        // One stimulus instance serves both the setup and the level query, so the levels are those
        // of the configured stimulus.
        var stimulus = new Stimulus { Key = "SpeechWbCarrot" };
        Run(queue, () => manager.SetDeviceSetup(SessionId, new VerifitConfiguration
        {
            MeasurementMethod = MeasurementMethod.TestBox, Rationale = new Rationale { Key = "NalNl2" }, Stimulus = stimulus, RECDSource = RECDSource.VerifitPredicted,
        }));
        var levels = manager.GetLevels(SessionId, MeasurementMethod.TestBox, stimulus, MeasurementType.Manual);
        Assert.Contains(levels, level => level.Key == "Mpo");

        // The whole offered level list goes into a single manual measurement, on the left side
        // only.
        Run(queue, () => manager.StartMeasurement(SessionId, new MeasurementConfiguration { Sides = [StrictSide.Left], InputLevels = levels, MeasurementType = MeasurementType.Manual }));

        // Measuring every level takes far longer than connecting, hence the 180-second wait for
        // any event containing "Finished".
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Any(e => e.Contains("Finished")), TimeSpan.FromSeconds(180)), string.Join("\n", broker.Events));
        Assert.DoesNotContain(broker.Events, e => e.StartsWith("Error"));
        var results = manager.GetMeasurementResult(SessionId);
        // A result whose spectrum or values are null counts as not measured, because the
        // null-conditional comparison is then false.
        Assert.All(levels, level => Assert.Contains(results, r => r.Side == StrictSide.Left && r.InputLevelKey == level.Key && r.Measurements.Any(m => m.Spectrum?.Values?.Length > 0)));
        Run(queue, () => manager.Disconnect(SessionId));
    }
}
