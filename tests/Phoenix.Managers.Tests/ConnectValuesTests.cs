using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.Fitting;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HalDataTypes;
using Syrora.MpHal.ChipService;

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
    /// The fitted instrument's fitting, given a new fitting id, is written back with the Phoenix default persistence (None)
    /// and flushed waiting for the data processing, as the fitting facade does, through 227's adapter (the program's
    /// fitting manager), once the connect flow's own write is persisted: the instrument holds the new fitting.
    /// </summary>
    [Fact]
    public async Task AFittingIsWrittenAndFlushedToTheInstrument()
    {
        var host = DetectConnectTests.Compose();
        await DetectConnectTests.FitAsync(host);
        await DetectConnectTests.ConnectAsync(host, await DetectConnectTests.DetectAsync(host));
        var (session, port) = (Medium(host).MediumConnectionId, "Left");
        // A flush persists in the background: the instrument's fitting is completed once its NVRAM write is done.
        var chip = host.Get<Syrora.MpHal.ChipService.IChipService>();
        var persisted = () => DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => chip.GetSessionData(session).DetectedInstruments[port].GetFittingState() == "Completed");
        await persisted();
        var fitting = host.Get<IFittingManager>();
        var hipc = DetectConnectTests.FittedHipcConfiguration();
        var data = await fitting.GetDeviceDataAsync(session, port, hipc, null, DeviceDataRetrievalOption.ForceFromHi);
        data.FittingId = Guid.NewGuid();

        await fitting.SetDeviceDataAsync(session, port, data);
        await fitting.FlushDeviceDataAsync(session, port, FlushDeviceDataPersistanceOption.WaitForDataProcessing);
        await persisted();

        Assert.Equal(data.FittingId, (await fitting.GetDeviceDataAsync(session, port, hipc, null, DeviceDataRetrievalOption.ForceFromHi)).FittingId);
    }

    /// <summary>
    /// A read of a fitted instrument that gives no retrieval option reads the full device data through 227's adapter.
    /// </summary>
    [Fact]
    public async Task AFittedInstrumentIsReadWithTheDefaultRetrievalOption()
    {
        var host = DetectConnectTests.Compose();
        await DetectConnectTests.FitAsync(host);
        await DetectConnectTests.ConnectAsync(host, await DetectConnectTests.DetectAsync(host));
        var (session, port) = (Medium(host).MediumConnectionId, "Left");
        var chip = host.Get<Syrora.MpHal.ChipService.IChipService>();
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => chip.GetSessionData(session).DetectedInstruments[port].GetFittingState() == "Completed");
        var fitting = host.Get<IFittingManager>();
        var hipc = DetectConnectTests.FittedHipcConfiguration();

        var data = await fitting.GetDeviceDataAsync(session, port, hipc);

        Assert.Equal((await fitting.GetDeviceDataAsync(session, port, hipc, null, DeviceDataRetrievalOption.ForceFromHi)).FittingId, data.FittingId);
    }

    /// <summary>
    /// The connect flow reads a factory-new instrument from the device (as every side) through 227's adapter: the read the
    /// fitting manager allows an instrument not fitted yet, its end-user settings.
    /// </summary>
    [Fact]
    public async Task AFactoryNewInstrumentIsReadFromTheDevice()
    {
        var host = DetectConnectTests.Compose();
        DeviceLayer.Managers.Tests.InstrumentModel.AsNew(host.Device);
        var port = await host.ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive);

        var data = await host.Get<IFittingManager>().GetDeviceDataAsync("session", port, DetectConnectTests.FittedHipcConfiguration(), null, DeviceDataRetrievalOption.ForceFromHi);

        Assert.Null(data.HipcConfiguration);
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
    /// A medium whose battery charging state is known for one side only is stored and read back with that side alone.
    /// </summary>
    [Fact]
    public async Task AChargingStateKnownForOneSideIsStoredAndReadBack()
    {
        var host = DetectConnectTests.Compose();
        await DetectConnectTests.DetectAsync(host);
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForWrite(SessionId, out var write));
        using (write)
        {
            write.Session.BatteryChargingState = new Sideable<BatteryChargingState> { Left = new BatteryChargingState() };
            write.Commit();
        }

        var stored = Medium(host).BatteryChargingState;

        Assert.NotNull(stored.Left);
        Assert.Null(stored.Right);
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
