/*
 * Tests the MfD service manager with an instrument that speaks UTL. The shared host helper swaps
 * in the UTL HIID memory map and the UTL protocol version. One test connects, checks the HIID
 * values read during detection, and runs the detect_info.get_version service operation through a
 * built package. The other sets a firmware state under which connecting fails.
 */
using HearingInstrument.StandIn;
using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.MfDServiceManager;

namespace DeviceLayer.Managers.Tests;

public class MfDServiceTests
{
    [Fact]
    public async Task A_UTL_instrument_is_detected_by_its_HIID_and_a_service_operation_runs_on_it()
    {
        var host = UtlHost();
        DetectedInstrument instrument = null;
        // The cast with "as" leaves instrument null if the event carries another type; the later
        // assertions then fail.
        host.Get<IHIConnectionManager>().InstrumentDetected += (_, e) => instrument = e.Instrument as DetectedInstrument;
        var port = await host.ConnectAsync(ConnectionOption.Interactive);
        var manager = host.Get<IMfDServiceManager>();

        await manager.ActivateAsync("session", port);
        // Operations are looked up by their dotted path in the catalog for this session and port.
        var getVersion = manager.GetServiceCatalog("session", port).FindOperationWithPath("detect_info.get_version");
        // The out parameter returns a handle to the added operation; its Output is filled by
        // ExecuteAsync and read at the end.
        var package = manager.CreateServiceOperationPackageBuilder("session", port)
            .SetMinimumSessionRequiredSession(Syrora.MpHal.MfDServiceManager.SessionType.NoSession)
            .AddOperation(getVersion, new Dictionary<string, object>(), out var operation)
            .Build();
        await manager.ExecuteAsync("session", port, package);

        Assert.Equal(("Left", "20264711"), (instrument.Port, instrument.DetectInformation["HIID.SerialNumbers.serial_number"]));
        Assert.Equal((7u, 101u, 3u), (instrument.DetectInformation["HIID.EIMGenericModelKey.GenericModel"], instrument.DetectInformation["HIID.EIMProductModelKey.InternalInstrumentModel"],
            instrument.DetectInformation["HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration"]));
        var output = Assert.IsType<Dictionary<string, object>>(operation.Output["data"]);
        // Convert.ToInt32 makes the version numbers comparable whatever numeric type the output
        // array holds.
        Assert.Equal([1, 0], ((object[])output["Version.version"]).Select(Convert.ToInt32));
    }

    [Fact]
    public async Task A_UTL_instrument_whose_application_is_not_ready_refuses_the_session()
    {
        var host = UtlHost();
        // With FwState1 set to 0x07, connecting is expected to be refused.
        host.Device.FwState1 = 0x07;

        // The refusal surfaces as TaskCanceledException; the NinjagoException inside it carries
        // "Status 6.1".
        var refused = await Assert.ThrowsAsync<TaskCanceledException>(() => host.ConnectAsync(ConnectionOption.Interactive));

        Assert.Contains("Status 6.1", Assert.IsType<Syrora.MpHal.Ninjago.NinjagoException>(refused.InnerException).Message);
    }

    /// <summary>A host whose instrument speaks UTL, of a model that reads its HIID by device info entry.</summary>
    private static Host UtlHost()
    {
        // The model reads its HIID through the UTL memory map; the device's protocol version set
        // next makes it answer as UTL.
        var host = new Host(model: model => model.HiidMemoryMap = InstrumentModel.UtlHiidMemoryMap());
        host.Device.Pif2FwVersion = HearingInstrumentDevice.UtlProtocolVersion;
        return host;
    }
}
