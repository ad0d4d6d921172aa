using DryIoc;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;

namespace OneApp.Modules.Tests;

public sealed class RemoteControlJobTests
{
    [Fact]
    public async Task VolumeSetOnTheSliderReachesBothHearingAidsAsOneRequest()
    {
        using var host = new AppHost();
        var instruments = new InstrumentVolumes(new VolumeData(0, 20, 10, false));
        RemoteControlCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<IVolumeManager>(instruments);
        var dispatcher = host.Resolve<IVolumeChangeUIDispatcher>();

        // The slider sends while it is dragged; only the last value within the throttle window goes out.
        dispatcher.SendVolume(12, 12, VolumeSource.Main);
        dispatcher.SendVolume(15, 15, VolumeSource.Main);
        for (var attempt = 0; attempt < 100 && instruments.Requests.Count == 0; attempt++)
            await Task.Delay(20);
        await Task.Delay(300);

        var request = Assert.Single(instruments.Requests);
        Assert.Equal(VolumeSource.Main, request.Source);
        Assert.Equal(15, instruments.CurrentMain.Left.Value);
        Assert.Equal(15, instruments.CurrentMain.Right.Value);
        Assert.False(instruments.CurrentMain.AllMuted);
    }

    /// <summary>The hearing aids' main volume as the HAL wrapper (026, not built) reports it.</summary>
    private sealed class InstrumentVolumes : IVolumeManager
    {
        private readonly BehaviorSubject<VolumeMergedModel> _main;

        public InstrumentVolumes(VolumeData both) => _main = new(new VolumeMergedModel(both, both));

        public List<VolumeChangeRequest> Requests { get; } = new();

        public IObservable<VolumeMergedModel> MainVolumeStream => _main;
        public IObservable<VolumeMergedModel> TinnitusVolumeStream => Observable.Never<VolumeMergedModel>();
        public IObservable<VolumeMergedModel> StreamingVolumeStream => Observable.Never<VolumeMergedModel>();
        public VolumeMergedModel CurrentMain => _main.Value;
        public VolumeMergedModel? CurrentTinnitus => null;
        public VolumeMergedModel? CurrentStreaming => null;

        public Task SendVolumeChangeAsync(VolumeChangeRequest request)
        {
            Requests.Add(request);
            var current = _main.Value;
            _main.OnNext(new VolumeMergedModel(Apply(current.Left, request.Left), Apply(current.Right, request.Right)));
            return Task.CompletedTask;
        }

        public Task Refresh() => Task.CompletedTask;

        public Task RefreshStreaming(bool includeLeft, bool includeRight) => Task.CompletedTask;

        private static VolumeData Apply(VolumeData side, HiVolumeChangeRequest? request) =>
            side with { Value = request?.RequestedVolume ?? side.Value, IsMuted = request?.RequestedMute ?? side.IsMuted };
    }
}
