using HearingInstrument.StandIn;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MfDServiceManager;

namespace DeviceLayer.Managers.Tests;

public class MfDServiceTests
{
    [Fact]
    public async Task Service_operation_runs_over_UTL_on_the_wired_instrument_after_service_discovery()
    {
        var host = new Host();
        host.Device.Pif2FwVersion = HearingInstrumentDevice.UtlProtocolVersion;
        host.Device.SerialNumber = Syrora.MpHal.Ninjago.Logical.SerialNumberHelper.Combine(8, 31415926);
        var chipService = host.Get<IChipService>();
        chipService.CreateSession("session", new SessionData { ApplicationId = 1, ApplicationVersion = new Version(1, 0, 0) });
        await chipService.AssignMediumAsync("session", "Name=Wired;SerialNo=7", CancellationToken.None);
        await chipService.AddOrUpdateDetectedInstrumentAsync("session", host.Medium.Port, new InstrumentDetails
        {
            IsWfuInstrument = true,
            HiidData = new HiidData { Version = new Version(1, 0), Properties = new Dictionary<string, object> { ["HIID.SerialNumbers.serial_number"] = "31415926" } },
        });
        // Detection checks the version of the instrument's detect-info service first (on UTL: its service discovery).
        await chipService.ExecuteChipCommandAsync("session", host.Medium.Port, new DetectInfoServiceVersionChipCommand());
        await chipService.ConnectAsync("session", host.Medium.Port, "31415926", Syrora.MpHal.ChipService.SessionType.Interactive, null);
        var manager = host.Get<IMfDServiceManager>();

        await manager.ActivateAsync("session", host.Medium.Port);
        var getVersion = manager.GetServiceCatalog("session", host.Medium.Port).FindOperationWithPath("detect_info.get_version");
        var package = manager.CreateServiceOperationPackageBuilder("session", host.Medium.Port)
            .SetMinimumSessionRequiredSession(Syrora.MpHal.MfDServiceManager.SessionType.NoSession)
            .AddOperation(getVersion, new Dictionary<string, object>(), out var operation)
            .Build();
        await manager.ExecuteAsync("session", host.Medium.Port, package);

        var output = Assert.IsType<Dictionary<string, object>>(operation.Output["data"]);
        Assert.Equal([1, 0], ((object[])output["Version.version"]).Select(Convert.ToInt32));
        Assert.Contains((0x02000004u, (byte)0x01), host.Device.Utl.Answered);
    }
}
