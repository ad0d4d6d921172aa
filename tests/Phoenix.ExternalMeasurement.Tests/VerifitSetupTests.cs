/*
 * Checks that a test-box device setup reaches the equipment. After connecting to a started
 * equipment server and waiting for the Connected event, the setup's method is read back as the
 * device session's mode. No recorded event may start with "Error".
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
    [Fact]
    public void A_setup_with_the_test_box_method_selects_the_equipment_test_box_mode()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var broker = new RecordingEventBroker();
        IClfsDeviceManager device = null;
        var (manager, queue, _) = Compose(broker, container => device = container.Resolve<IClfsDeviceManager>());

        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        // The setup below is sent only after Connected has been recorded, polled for up to 30
        // seconds.
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Contains("Connected"), TimeSpan.FromSeconds(30)), string.Join(",", broker.Events));
        Run(queue, () => manager.SetDeviceSetup(SessionId, new VerifitConfiguration
        {
            MeasurementMethod = MeasurementMethod.TestBox,
            Rationale = new Rationale { Key = "NalNl2" },
            Stimulus = new Stimulus { Key = "SpeechWbCarrot" },
            RECDSource = RECDSource.VerifitPredicted,
        }));

        // The mode the measurements then run in, as the device session took it from the equipment's modes.
        Assert.Equal(MeasurementMode.TestBox, device.GetMeasurementMode("Clfs." + SessionId));
        // Error events are checked across the whole run, connection included, not only the setup.
        Assert.DoesNotContain(broker.Events, e => e.StartsWith("Error"));
        // Disconnecting here comes before the using declaration disposes the equipment server at
        // the method's end.
        Run(queue, () => manager.Disconnect(SessionId));
    }
}
