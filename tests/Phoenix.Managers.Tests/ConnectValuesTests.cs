using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.Fitting;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HalDataTypes;

namespace Phoenix.Managers.Tests;

/// <summary>
/// The values the detect and connect flows (209, 211) and the fitting facade (227) pass through 227's conversions, on the
/// hearing aid of the wired stand-in.
/// </summary>
public class ConnectValuesTests
{
    private const string SessionId = DetectConnectTests.SessionId;

    private static MediumConnectionSession Medium(DeviceLayer.Managers.Tests.Host host)
    {
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium));
        return medium;
    }

    /// <summary>
    /// A parameter changed while the side's flush runs leaves a flush pending behind it; the connect info still converts.
    /// </summary>
    [Fact]
    public async Task TheConnectInfoOfASideWhoseFlushIsPendingConverts()
    {
        var host = DetectConnectTests.Compose();
        await DetectConnectTests.DetectAsync(host);
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForWrite(SessionId, out var write));
        using (write)
        {
            write.Session.ConnectionState = new Sideable<InstrumentConnectionState> { Left = new InstrumentConnectionState
            {
                CommunicationPort = "Left", ConnectionStatus = InstrumentConnectionStatus.Connected, FlushStatus = FlushStatus.FlushAgain,
            } };
            write.Commit();
        }

        var info = host.Get<IConnectManager>().GetConnectInfo(SessionId);

        Assert.Equal(InstrumentFlushStatus.FlushInProgressAnotherPending, info.Value(StrictSide.Left).FlushStatus);
    }

    /// <summary>
    /// The detect retry (the user's "search again" while a side is not connected) detects the instrument again on the
    /// session's medium, in the standard scan mode.
    /// </summary>
    [Fact]
    public async Task ADetectRetryDetectsTheInstrument()
    {
        var host = DetectConnectTests.Compose();
        var instrument = await DetectConnectTests.DetectAsync(host);
        Assert.True(host.Get<ISessionStorage>().TryGetSessionForWrite(SessionId, out var select));
        using (select)
        {
            select.Session.InstrumentSelection.Assign(StrictSide.Left, new InstrumentSelectionData { SerialNumber = instrument.Serial, InstrumentKey = instrument.HipcConfiguration });
            select.Commit();
        }

        host.Get<IConnectManager>().Retry(SessionId);

        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => Medium(host).DetectedInstruments?.Length > 0);
        Assert.Equal(instrument.Serial, Assert.Single(Medium(host).DetectedInstruments.OfType<Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument>()).Serial);
    }
}
