using System.Xml.Linq;
using DeviceLayer.Managers.Tests;
using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.FineTuning.Tests;

public class InSituAudiometryTests
{
    private const string SessionId = "fitting-in-situ";

    [Fact]
    public async Task AThresholdIsMeasuredWithTonesThroughTheInstrumentAndStored()
    {
        var host = await Composition.ConnectedFittingSessionAsync(SessionId, new Dictionary<(string, string), XElement>(), new Dictionary<string, string[]>(), new RecordingEventBroker(),
            session => session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient() });
        var inSitu = host.Get<IInSituAudiometryManager>();
        // The instrument's tone generator: mute, stimulus, frequency (2 bytes), level, tone on.
        byte[] ToneGenerator() => host.Device.ReadRam([1, 2], 40, 6);

        // The instrument's state as it reports it back (IInSituAudiometryCallbackFacade), kept in the session.
        InSituStatus? Status() => (host.Get<ISessionStorage>().GetSessionForRead(SessionId).TemporaryData?.GetBinauralValue("InSituState") as InSituState)?.Status.Left;

        inSitu.EnterInSituMode(SessionId, StrictSide.Left, EnterInSituModeReason.Default);
        await Host.WaitUntilAsync(() => Status() == InSituStatus.Activated);
        var entered = Status();
        inSitu.PlayTone(SessionId, StrictSide.Left, ToneType.Continuous, 1000, 45);
        await Host.WaitUntilAsync(() => ToneGenerator()[5] == 1);
        var playing = ToneGenerator();
        inSitu.StopTone(SessionId);
        // The threshold heard is stored as the in-situ audiogram (as the in-situ view stores it).
        host.Get<IClinicalDataManager>().SetInSituAudiogram(SessionId, new Sideable<Audiogram> { Left = new Audiogram { Frequencies = [1000], Values = [45] } });
        inSitu.ExitInSituMode(SessionId, StrictSide.Left, ExitInSituModeReason.Default);

        // Muted, continuous 1000 Hz (03 E8) at 45 dB (no level mapping offset), on; afterwards unmuted and off.
        Assert.Equal(InSituStatus.Activated, entered);
        Assert.Equal(new byte[] { 1, 0, 0x03, 0xE8, 45, 1 }, playing);
        await Host.WaitUntilAsync(() => Status() == InSituStatus.Deactivated);
        Assert.Equal(new byte[] { 0, 0 }, new[] { ToneGenerator()[0], ToneGenerator()[5] });
        Assert.Equal(new double[] { 45 }, host.Get<IClinicalDataManager>().GetInSituAudiogram(SessionId).Left.Values);
    }

    /// <summary>
    /// In-situ audiometry activated again on the instrument after a deactivation, through 227's adapter, reports its status
    /// to the callbacks given with the new activation.
    /// </summary>
    [Fact]
    public async Task AReactivationReportsToItsOwnCallbacks()
    {
        var host = await Composition.ConnectedFittingSessionAsync(SessionId, new Dictionary<(string, string), XElement>());
        var adapter = ((IResolver)host.Services).Resolve<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IInSituAudiometryManager>("HalManagerAdapter");
        var (first, second) = (new StatusRecorder(), new StatusRecorder());

        await adapter.ActivateAsync("session", "Left", first);
        await adapter.DeactivateAsync("session", "Left");
        await adapter.ActivateAsync("session", "Left", second);
        await Host.WaitUntilAsync(() => !second.Statuses.IsEmpty);

        Assert.NotEmpty(second.Statuses);
    }

    /// <summary>
    /// The in-situ screens ask whether the instruments have in-situ audiometry (an instrument model whose variability model
    /// offers it) and for the level no tone exceeds, as the program's in-situ configuration gives them.
    /// </summary>
    [Fact]
    public void TheInSituScreenReadsTheInstrumentsSupportAndTheSafetyLimit()
    {
        var configuration = XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData", "PlatformConfiguration.ComponentConfiguration.InSituAudiometryEngine.Configuration.xml"));
        var host = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement> { [("InSituAudiometryEngine", "Configuration")] = configuration },
            new Dictionary<string, string[]> { ["FVM.InSituAudiometry"] = ["FVM.InSituAudiometry.Available"] });
        Assert.True(host.Get<ISessionStorage>().TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData { InstrumentKey = new HipcConfiguration { Properties =
            [
                new StringProperty("HIPC.InternalInstrumentModel", global::Phoenix.BusinessLogic.Tests.ProductModels.InternalInstrumentModel),
                new VersionProperty { Name = "ReleasePackageVersion", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.ReleasePackageVersion },
            ] } } };
            create.Commit();
        }

        var inSitu = host.Get<IInSituAudiometryManager>();
        Assert.True(inSitu.AreInstrumentsSupported(SessionId).OrThrow().Left);
        Assert.Equal(100, inSitu.GetSoundLevelSafetyLimit().OrThrow());
    }

    private sealed class StatusRecorder : Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IInSituAudiometryCallbacks
    {
        internal System.Collections.Concurrent.ConcurrentQueue<Galmeria.Phoenix.BusinessLogic.InSituAudiometry.MeasurementStatus> Statuses { get; } = new();

        public void StatusChanged(string sessionId, string port, Galmeria.Phoenix.BusinessLogic.InSituAudiometry.MeasurementStatus status) => Statuses.Enqueue(status);
    }
}
