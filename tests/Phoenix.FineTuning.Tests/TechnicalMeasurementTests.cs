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
    public async Task TechnicalMeasurementModeStartsOffAndIsEnteredOnTheConnectedInstrument()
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
        Assert.Equal(Enum.GetValues<TechnicalMode>(), manager.GetAvailableSettings(SessionId, StrictSide.Left));

        manager.PersistSetting(SessionId, StrictSide.Left, TechnicalMode.A);

        // The instrument runs the technical program A0 P1: NVRAM boot scope NonUser (17), fitted state Technical (1), the
        // NonUser record's program cycle LockedA0 (5), the controlled state entered with the NonUser boot record.
        var nvram = host.Device.ReadNvramFile(DeviceLayer.Managers.Tests.InstrumentModel.RuntimeNvramFile, 0, 3);
        Assert.Equal((17, 1, 5, 17), (nvram[0], nvram[2], host.Device.ReadNvramFile(17, 0, 1)[0], host.Device.BootRecord));
        Assert.Equal(TechnicalMode.A, manager.GetCurrentSetting(SessionId, StrictSide.Left));
        var port = mediumStorage.FindMediumConnectionForRead(SessionId).ConnectionState.Left.CommunicationPort;
        Assert.Equal("TechnicalA0P1", await host.Get<Syrora.MpHal.FittingManager.IFittingManager>().GetProgramAsync("session", port));
    }
}
