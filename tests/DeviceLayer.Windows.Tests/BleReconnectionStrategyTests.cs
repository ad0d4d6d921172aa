using ExpressLinkDriver.StandIn;
using HiProDriver.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HearingInstrumentCore.Composition;
using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.MediumService.Common.HiPro;
using Syrora.MpHal.MediumService.Windows.ExpressLink;

namespace DeviceLayer.Windows.Tests;

/// <summary>
/// The reconnection strategy a session's medium supports (what the app's BLE devices manager asks before it subscribes
/// its instruments for reconnection), read by the connection manager (136) by name from the medium service (145).
/// </summary>
public class BleReconnectionStrategyTests
{
    [Fact]
    public async Task The_connection_manager_reads_the_strategy_the_medium_reports()
    {
        var services = ProgrammerAbsentTests.Compose(drivers =>
        {
            drivers.AddOrReplaceSingleton<ISafeNativeMethods>(_ => new HiProBox(), "Hipro");
            drivers.AddSingleton<IExpressLinkDriver>(new ExpressLinkBox(new Version(4, 8, 1), 0x00A1C3F5));
        });
        var connectionManager = services.GetRequiredService<IHIConnectionManager>();
        connectionManager.CreateSession("hipro", new SessionInfo { ApplicationId = 1 });
        connectionManager.CreateSession("expresslink", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("hipro", "Name=Hipro2;SerialNo=HP200417");
        await connectionManager.AssignMediumAsync("expresslink", "name=ExpressLink;serialNo=00A1C3F5;");

        // The HI-PRO is not opened before a detection: the medium service has no controller for its session, no strategy.
        Assert.Equal(BleReconnectionStrategy.Undefined, connectionManager.GetSupportedBleReconnectionStrategy("hipro"));
        // The opened ExpressLink programmer keeps the medium controllers' automatic reconnection: implicit.
        Assert.Equal(BleReconnectionStrategy.Implicit, connectionManager.GetSupportedBleReconnectionStrategy("expresslink"));
    }
}
