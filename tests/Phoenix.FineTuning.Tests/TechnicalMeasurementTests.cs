using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TechnicalMeasurementManager;

namespace Phoenix.FineTuning.Tests;

public class TechnicalMeasurementTests
{
    private const string SessionId = "fitting-2";

    [Fact]
    public async Task TechnicalMeasurementModeStartsOffAndEveryModeOfferedIsEnteredOnTheConnectedInstrument()
    {
        var broker = new RecordingEventBroker();
        var host = await Composition.ConnectedFittingSessionAsync(SessionId, new Dictionary<(string, string), XElement>(), new Dictionary<string, string[]>(), broker,
            session => session.FittingControlState = new FittingControlState());
        var mediumStorage = host.Get<IMediumConnectionStorage>();
        var manager = host.Get<ITechnicalMeasurementManager>();

        manager.Initialize(SessionId, StrictSide.Left);

        Assert.Equal(TechnicalMode.Off, manager.GetCurrentSetting(SessionId, StrictSide.Left));
        Assert.Equal(TechnicalMode.Off, mediumStorage.FindMediumConnectionForRead(SessionId).CurrentTechnicalMode.Left);
        Assert.Equal(new[] { (StrictSide.Left, TechnicalMode.Off) }, broker.TechnicalModesInitialized);

        manager.PersistSetting(SessionId, StrictSide.Left, TechnicalMode.A);

        // The instrument runs the technical program A0 P1: NVRAM boot scope NonUser (17), fitted state Technical (1), the
        // NonUser record's program cycle LockedA0 (5), the controlled state entered with the NonUser boot record.
        var nvram = host.Device.ReadNvramFile(DeviceLayer.Managers.Tests.InstrumentModel.RuntimeNvramFile, 0, 3);
        Assert.Equal((17, 1, 5, 17), (nvram[0], nvram[2], host.Device.ReadNvramFile(17, 0, 1)[0], host.Device.BootRecord));
        Assert.Equal(TechnicalMode.A, manager.GetCurrentSetting(SessionId, StrictSide.Left));
        var port = mediumStorage.FindMediumConnectionForRead(SessionId).ConnectionState.Left.CommunicationPort;
        var fittingManager = host.Get<Syrora.MpHal.FittingManager.IFittingManager>();
        Assert.Equal("TechnicalA0P1", await fittingManager.GetProgramAsync("session", port));

        // Each mode the dialog offers, as the user picks it: Off (also the device layer's Inactive) takes the instrument
        // back to the session's active program, A, B and N into their technical programs.
        var entered = new List<(TechnicalMode, TechnicalMode, string)>();
        foreach (var mode in manager.GetAvailableSettings(SessionId, StrictSide.Left))
        {
            manager.PersistSetting(SessionId, StrictSide.Left, mode);
            entered.Add((mode, manager.GetCurrentSetting(SessionId, StrictSide.Left), await fittingManager.GetProgramAsync("session", port)));
        }
        Assert.Equal(new[] { (TechnicalMode.Off, TechnicalMode.Off, "P1"), (TechnicalMode.A, TechnicalMode.A, "TechnicalA0P1"),
            (TechnicalMode.B, TechnicalMode.B, "TechnicalB0P1"), (TechnicalMode.N, TechnicalMode.N, "TechnicalN0P1") }, entered);
    }
}
