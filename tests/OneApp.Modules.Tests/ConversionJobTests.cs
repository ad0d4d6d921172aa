using DryIoc;
using Microsoft.Maui;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Module.PairingFlow.Core;
using Syrora.OneApp.Module.PairingFlow.Core.LogPoints;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.UI.SoundControl;

namespace OneApp.Modules.Tests;

/// <summary>
/// Values the app's modules store or offer that another part reads back or draws: the pairing session's date, the
/// toolbox's tiles.
/// </summary>
public sealed class ConversionJobTests
{
    /// <summary>
    /// A pairing session started and started again within its window (the screen changes in between store its date)
    /// resumes: its date reads back from the app's database and the session keeps its key.
    /// </summary>
    [Fact]
    public async Task PairingSessionStartedAgainWithinItsWindowIsResumed()
    {
        using var host = new AppHost();
        _ = new HearingAidsOnThePhone(host);
        PairingFlowCoreComposition.Configure(host.Container);
        host.StartServices();
        var logger = host.Resolve<IPairingSessionLogger>();
        var store = host.Resolve<IPairingFlowStoreableRepository>();

        await logger.LogPairingSessionStarted();
        var key = await store.GetKeyValue();
        await store.UpdateKeyDate();
        await logger.LogPairingSessionStarted();

        Assert.Equal(key, await store.GetKeyValue());
        Assert.NotEqual(DateTime.MinValue, await store.GetKeyDateValue());
    }

    /// <summary>
    /// With broadcast audio turned on by the app's configuration and supported by the aids, the sound control's toolbox
    /// offers and draws the tiles it has a place for.
    /// </summary>
    [Fact]
    public async Task ToolboxWithBroadcastAudioOnDrawsItsTiles()
    {
        using var aids = new RemoteControlJobTests2.Aids(c => c.RegisterInstance<IAuracastManager>(new InstrumentAuracast(), IfAlreadyRegistered.Replace),
            RemoteControlJobTests2.General);
        aids.Host.Cloud.SetCapability("OneApp", "{\"feature_flags\":{\"SoundBoosterEnabled\":true,\"AuracastEnabled\":true}}");
        await aids.PairAsync();
        var soundControl = AppHost.OnMainThread(() => new SoundControlView());

        await RemoteControlJobTests2.Until(() => RemoteControlJobTests2.Features(soundControl.ViewModel!).Contains(FeatureType.Mute));

        Assert.True(await aids.Resolve<Syrora.OneApp.Lib.Networking.Contracts.IFeatureToggleService>().IsAuracastEnabled());
        Assert.DoesNotContain(FeatureType.Auracast, RemoteControlJobTests2.Features(soundControl.ViewModel!));
        var drawn = AppHost.OnMainThread(() => soundControl.GetVisualTreeDescendants().OfType<Syrora.OneApp.Lib.UI.VisualLayer.Controls.IconButton>()
            .Select(b => b.CommandParameter).OfType<ToolboxItem>().Select(i => i.FeatureType).ToList());
        Assert.Contains(FeatureType.Mute, drawn);
    }
}
