/*
 * Rebuilds the toolbox entry list whenever the selected program or the session's binaural flag
 * changes, checking each feature of Order against the program, the instruments and the
 * availability controllers. Each rebuild runs asynchronously, and Switch drops a rebuild still
 * running when a newer program or session value arrives, so its stale list is not published. The
 * latest list is shared and replayed to new subscribers.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone.ConditionController;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming.ConditionController;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

/// <summary>
/// Publishes the toolbox entries the current program and instruments support, in this order, each time the program
/// or the session changes.
/// </summary>
internal sealed class ToolboxTracker : IToolboxTracker
{
    /// <summary>
    /// Publication order of the entries; Auracast is not listed, so this tracker never publishes
    /// it.
    /// </summary>
    private static readonly FeatureType[] Order =
    {
        FeatureType.Mute, FeatureType.VolumeMergedSplit, FeatureType.SoundBooster, FeatureType.Mic, FeatureType.MicEqualiser,
        FeatureType.StreamingEqualiser, FeatureType.StreamingDevices, FeatureType.SoundModulation, FeatureType.TinnitusEqualiser
    };

    private readonly IObservable<IEnumerable<ToolboxItem>> _items;

    public ToolboxTracker(IToolboxItemsProvider itemsProvider, IProgramTracker programTracker,
        ISessionStateTracker sessionStateTracker, ISoundBoosterAvailabilityController soundBoosterAvailability,
        IMicrophoneEqualiserAvailabilityController microphoneEqualiserAvailability, IRemoteMicrophoneManager remoteMicrophoneManager,
        IStreamingEqualiserAvailabilityController streamingEqualiserAvailability)
    {
        // The binaural flag passes DistinctUntilChanged so session updates with the same value do
        // not cause a rebuild; CombineLatest waits until both a program value and a session value
        // have arrived.
        _items = programTracker.ProgramChangedObservable
            .Select(programs => programs?.Selected)
            .CombineLatest(sessionStateTracker.Select(state => state?.IsBinaural() == true).DistinctUntilChanged(), (program, binaural) => (program, binaural))
            .Select(t => Observable.FromAsync(async () =>
            {
                var items = new List<ToolboxItem>();
                // No selected program yields an empty list.
                if (t.program == null)
                {
                    return (IEnumerable<ToolboxItem>)items;
                }

                foreach (var feature in Order)
                {
                    // The split volume entry appears only for a binaural session, both tinnitus
                    // entries need a tinnitus program, and the sound booster check is the only
                    // awaited one.
                    var supported = feature switch
                    {
                        FeatureType.Mute => true,
                        FeatureType.VolumeMergedSplit => t.binaural,
                        FeatureType.SoundBooster => await soundBoosterAvailability.IsSupported(),
                        FeatureType.Mic => remoteMicrophoneManager.IsSupported() && t.program.SupportsRemoteMic(),
                        FeatureType.MicEqualiser => microphoneEqualiserAvailability.IsSupported(),
                        FeatureType.StreamingEqualiser => streamingEqualiserAvailability.IsStreamingEqualizerAvailable(t.program),
                        FeatureType.StreamingDevices => t.program.SupportsStreaming(),
                        FeatureType.SoundModulation or FeatureType.TinnitusEqualiser => t.program.IsTinnitus,
                        _ => false
                    };
                    if (supported)
                    {
                        items.Add(itemsProvider.GetToolboxItem(feature));
                    }
                }

                return items;
            }))
            .Switch()
            .Replay(1)
            .RefCount();
    }

    public IDisposable Subscribe(IObserver<IEnumerable<ToolboxItem>> observer) => _items.Subscribe(observer);
}
