using HearingInstrument.StandIn;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class HIStateValidationTests
{
    [Fact]
    public async Task The_release_package_of_the_validation_reads_closes_the_instrument_session()
    {
        // An instrument that speaks UTL, whose session service keeps the session a client opened (connect opens one).
        var host = new Host(model: model => model.HiidMemoryMap = InstrumentModel.UtlHiidMemoryMap());
        host.Device.Pif2FwVersion = HearingInstrumentDevice.UtlProtocolVersion;
        var port = await host.ConnectAsync(ConnectionOption.Interactive);
        var connected = host.Device.Utl.SessionType;

        // What the fitting-id and app-state validation handlers send after their reads.
        await host.Get<Syrora.MpHal.ChipService.IChipService>().ExecuteChipCommandsAsync("session", port, new HICommandPackageChipCommand { PostExecutionHiSessionBehaviour = PostExecutionHiSessionBehaviour.CloseHiSession });

        Assert.NotNull(connected);
        Assert.Null(host.Device.Utl.SessionType);
    }
}
