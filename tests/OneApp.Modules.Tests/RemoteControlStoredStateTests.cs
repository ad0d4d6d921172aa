/*
 * Two tests drive the remote control through a paired Aids instance and its container. The first
 * waits for the sound control to list the tinnitus equaliser feature, taps that tile, waits for
 * navigation to reach a streaming equaliser and checks that it is the masker type. The second
 * stores different band gains for one program category under two streaming states and reads each
 * back for the same program, so the repository must keep the settings of each streaming state
 * apart.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Syrora.OneApp.Module.RemoteControl.UI.SoundControl;
using HalStreamingState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.StreamingState;

namespace OneApp.Modules.Tests;

/// <summary>The remote control's tiles and stored equaliser settings read the states the HAL wrapper reports.</summary>
public sealed partial class RemoteControlJobTests2
{
    [Fact]
    public async Task TinnitusEqualiserTileOpensTheMaskerEqualiserInATinnitusProgram()
    {
        using var aids = await new Aids(Tinnitus).PairAsync();
        var soundControl = AppHost.OnMainThread(() => new SoundControlView());
        // The wait keeps the tap from running before the feature is in the list.
        await Until(() => Features(soundControl.ViewModel!).Contains(FeatureType.TinnitusEqualiser));

        Tap(soundControl, FeatureType.TinnitusEqualiser);
        await Until(() => aids.Host.CurrentViewModel is StreamingEqualizerViewModel);

        Assert.Equal(EqualizerType.Masker, ((StreamingEqualizerViewModel)aids.Host.CurrentViewModel!).Type);
    }

    /// <summary>A TV box's stream (ObleStreaming) and a broadcast (EbleBisStreaming) in the same program.</summary>
    [Fact]
    public async Task TwoStreamingSourcesKeepTheirOwnEqualiserSettings()
    {
        using var aids = new Aids(General);
        var soundControl = aids.Resolve<SoundControlViewModel>();
        // The view model is resolved before pairing so it is already there to observe the programs
        // that pairing brings. The wait for exactly one program guards the Single below, which
        // throws on any other count.
        await aids.PairAsync();
        await Until(() => soundControl.SoundControl.Programs.Count == 1);
        var program = aids.Resolve<IProgramManager>().CurrentProgramList.Single();
        var repository = aids.Resolve<IStreamingEqualizerDataRepository>();

        await repository.StoreEqualizerDataAsync(new BandGains(4, 0, 0), HalStreamingState.ObleStreaming, program.ProgramCategory);
        await repository.StoreEqualizerDataAsync(new BandGains(-4, 2, 0), HalStreamingState.EbleBisStreaming, program.ProgramCategory);

        Assert.Equal(new BandGains(4, 0, 0), await repository.RetrieveEqualizerDataAsync(program, HalStreamingState.ObleStreaming));
        Assert.Equal(new BandGains(-4, 2, 0), await repository.RetrieveEqualizerDataAsync(program, HalStreamingState.EbleBisStreaming));
    }
}
