/*
 * Exposes the player's current scene to the view: title, tag texts, progress, play state, volume
 * and mute, and amplitude data for visualization. The view model follows the remote control's
 * CurrentScene. Each scene change drops the previous scene's subscriptions, resets the amplitude
 * data and tag texts, and subscribes to the new scene's property changes, its playback-finished
 * event and its statistics result. Each statistics result refills the time and frequency amplitude
 * collections on the main thread scheduler. Volume and mute go straight to the volume control, and
 * changes are forwarded to the current integrator when it is the legacy interface kind. Event
 * handlers and command subscriptions exist only between OnOpen and OnClose.
 */
namespace Syrora.SoundStudio.UI.Views.Player
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Syrora.SoundStudio.Contracts;
    using System.Reactive;
    using Data.Observables;
    using Data.Utils;
    using Infrastructure;
    using Integration;
    using Integration.Integrators;
    using Localization;
    using Logging;
    using Syrora.SoundStudio.Logic.Contracts;
    using Model;
    using Syrora.SoundStudio.Player;
    using ReactiveUI;
    using Registration;
    using SoundStatistics.Interfaces;

    /// <summary>
    /// Registered as transient; the SerialDisposable fields are not disposed through IDisposable
    /// but are emptied in OnClose.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [Component(Lifecycle.Transient)]
    public sealed class PlayerVm : LifetimeAwareViewModel
    {
        private static readonly Logger<PlayerVm> Logger = new NLogLogger<PlayerVm>();
        /// <summary>
        /// Supplies the CanExecute state of both commands; it starts false, so neither command can
        /// run before a playable scene is known.
        /// </summary>
        private readonly BehaviorSubject<bool> canPlay = new BehaviorSubject<bool>(false);
        private readonly IIntegrationManager integrationManager;

        private readonly ReactiveCommand<object> playbackToggleCommand;

        private readonly IPlayerRemoteControl playerRemoteControl;
        private readonly ReactiveCommand<object> rewindCommand;
        /// <summary>
        /// Holds the current scene's subscriptions; assigning a new value to a SerialDisposable
        /// disposes the previous one, so a scene swap or OnClose ends them.
        /// </summary>
        private readonly SerialDisposable sceneSubscriptions = new SerialDisposable();
        private readonly SerialDisposable commandSubscriptions = new SerialDisposable();
        private readonly IHcpSettingsManager settings;
        /// <summary>
        /// Holds the subscriptions to the latest statistics result's amplitude sequences and is
        /// replaced whenever a new result arrives.
        /// </summary>
        private readonly SerialDisposable statisticsResultSubscription = new SerialDisposable();
        private readonly IStatisticsManager statisticsManager;
        private readonly IVolumeControl volumeControl;
        private ObservableScene currentScene;
        /// <summary>
        /// Cached tag texts; UpdateActiveScene resets them to null so that the next read rebuilds
        /// them from the new scene.
        /// </summary>
        private ILocalized<string> nonRegularTagsText;
        private ILocalized<string> regularTagsText;
        /// <summary>
        /// Rebuilt for each statistics result and set to null on each scene change; the view reads
        /// them through the read-only list properties.
        /// </summary>
        private BatchUpdatableCollection<float[]> frequencyAmplitudeData;
        private BatchUpdatableCollection<float> timeAmplitudeData;

        public PlayerVm(IIntegrationManager integrationManager, IPlayerRemoteControl playerRemoteControl,
            IVolumeControl volumeControl, IHcpSettingsManager settings, IUserTrackingInfo userInfo,
            IStatisticsManager statisticsManager)
        {
            this.integrationManager = integrationManager;
            this.playerRemoteControl = playerRemoteControl;
            this.volumeControl = volumeControl;
            this.settings = settings;
            this.statisticsManager = statisticsManager;

            // Both commands can execute only while canPlay last emitted true.
            rewindCommand = ReactiveCommand<object>.Create(canPlay);
            playbackToggleCommand = ReactiveCommand<object>.Create(canPlay);

            // batch changes
            this.ObservableForProperty(p => p.MasterVolumeLevel).Throttle(TimeSpan.FromSeconds(1d))
                .Subscribe(_ =>
                {
                    // The Throttle waits for one second with no further MasterVolumeLevel change,
                    // so dragging a slider logs only the volume where it stopped.
                    Logger.TraceUser(userInfo.UserId, "Master volume change",
                        volumeControl.MasterVolume.ToString(CultureInfo.InvariantCulture),
                        "UserActivity");
                });
        }

        /// <summary>
        /// Joins the titles of the scene's non-regular tags with " | "; with no scene it returns an
        /// empty constant. The result stays cached until UpdateActiveScene clears the field.
        /// </summary>
        public ILocalized<string> NonRegularTagsText => nonRegularTagsText ?? (nonRegularTagsText =
            CurrentScene
                ?.Tags
                .Where(k => k.Class != TagClass.Regular)
                .Select(k => k.Title)
                .ToDeriveLocalized(list => string.Join(" | ", list)) ?? LocalizedExtensions.ToConstantLocalized(
                string.Empty));

        /// <summary>
        /// Reads SceneAndSoundsTags rather than Tags and drops titles that differ only by case, so
        /// tags titled "Rain" and "rain" show once.
        /// </summary>
        public ILocalized<string> RegularTagsText => regularTagsText ?? (regularTagsText =
            CurrentScene
                            ?.SceneAndSoundsTags
                            .Where(t => t.Class == TagClass.Regular)
                            .Select(k => k.Title)
                            .ToDeriveLocalized(list => string.Join(" | ",
                                list.Distinct(StringComparer.InvariantCultureIgnoreCase)))
                            ?? LocalizedExtensions.ToConstantLocalized(string.Empty));

        public bool IsMuted
        {
            // Reports muted when the control is muted or when the master volume is effectively
            // zero.
            get => volumeControl.IsMuted || Math.Abs(volumeControl.MasterVolume) < Single.Epsilon;
            set
            {
                var changed = false;
                if (value)
                {
                    if (!volumeControl.IsMuted)
                    {
                        volumeControl.IsMuted = true;
                        changed = true;
                    }
                }
                else
                {
                    if (volumeControl.IsMuted)
                    {
                        volumeControl.IsMuted = false;
                        changed = true;
                    }

                    // Unmuting at zero volume would leave the player silent, so the volume is also
                    // raised to 0.5.
                    if (Math.Abs(volumeControl.MasterVolume) < Single.Epsilon)
                    {
                        volumeControl.MasterVolume = 0.5f;
                        changed = true;
                    }
                }

                // Both properties are raised because each getter depends on both IsMuted and
                // MasterVolume; the integrator receives the resulting level, which is 0 while
                // muted.
                if (changed)
                {
                    this.RaisePropertyChanged(nameof(IsMuted));
                    this.RaisePropertyChanged(nameof(MasterVolumeLevel));
                    (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.
                        SendVolumeChangedMessage(MasterVolumeLevel);
                }
            }
        }

        public IReadOnlyList<float> TimeAmplitudeData => timeAmplitudeData;

        public IReadOnlyList<float[]> FrequencyAmplitudeData => frequencyAmplitudeData;

        public float[] CurrentFrequencyAmplitudeValues
        {
            get
            {
                // Picks the frequency frame nearest the current progress. With 100 frames and
                // Progress 0.5 the index is 50; Progress 1.0 gives 100, which is stepped back to
                // the last frame, 99. With no data it returns null.
                var count = FrequencyAmplitudeData?.Count ?? 0;
                if (count == 0)
                    return null;

                var index = (int)Math.Round(Progress * count);
                if (index == count)
                    index--;
                return FrequencyAmplitudeData[index];
            }
        }

        /// <summary>
        /// With no scene the lifted comparison is false.
        /// </summary>
        public bool IsSceneActive => CurrentScene?.Length > 0d;

        public bool Loop
        {
            // The loop flag lives in the persisted settings, and the setter saves them at once.
            get => settings.HcpData.LoopScenes;
            set
            {
                if (value != settings.HcpData.LoopScenes)
                {
                    settings.HcpData.LoopScenes = value;
                    settings.Save();
                    this.RaisePropertyChanged();
                }
            }
        }

        public double MasterVolumeLevel
        {
            // Shows 0 while muted, although the stored master volume keeps its value.
            get { return volumeControl.IsMuted ? 0 : volumeControl.MasterVolume; }
            set
            {
                // Changes smaller than Single.Epsilon are ignored; any real change also unmutes.
                if (Math.Abs(volumeControl.MasterVolume - (float)value) > Single.Epsilon)
                {
                    volumeControl.MasterVolume = (float)value;
                    volumeControl.IsMuted = false;

                    this.RaisePropertyChanged(nameof(MasterVolumeLevel));
                    this.RaisePropertyChanged(nameof(IsMuted));

                    (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.
                        SendVolumeChangedMessage(MasterVolumeLevel);
                }
            }
        }

        public ObservableScene CurrentScene
        {
            get { return currentScene; }
            private set
            {
                if (value == currentScene)
                    return;

                // The old scene's subscriptions end before the new value is stored, so
                // notifications from the previous scene stop reaching this view model.
                sceneSubscriptions.Disposable = null;

                // The previous scene's amplitude data is dropped; new collections are created in
                // OnStatsResultChanged once the new scene's statistics result emits.
                frequencyAmplitudeData = null;
                timeAmplitudeData = null;

                this.RaiseAndSetIfChanged(ref currentScene, value);

                if (value != null)
                {
                    // The statistics observable is subscribed inside the scene's composite, so
                    // that subscription also ends with the scene.
                    var statisticsResult = statisticsManager.CalculateForScene(value);

                    sceneSubscriptions.Disposable = new CompositeDisposable(
                        value?.ObservableForProperty(os => os.CanPlay).Subscribe(vc => canPlay.OnNext(vc.GetValue())),
                        value?.ObservableForProperty(os => os.Progress)
                            .Do(c => statisticsManager.HintProgress(c.Value))
                            .Do(c => this.RaisePropertyChanged(nameof(CurrentFrequencyAmplitudeValues)))
                            .Do(c => this.RaisePropertyChanged(nameof(ProgressTime)))
                            .Subscribe(c => this.RaisePropertyChanged(nameof(Progress))),
                        value?.ObservableForProperty(os => os.IsPlaying)
                            .Subscribe(c => this.RaisePropertyChanged("IsPlaying")),
                        value?.ObservableForProperty(os => os.Length)
                            .Subscribe(c => this.RaisePropertyChanged("IsSceneActive")),
                        Observable.FromEventPattern(
                                eh => value.PlaybackFinished += eh,
                                eh => value.PlaybackFinished -= eh)
                            .Subscribe(OnCurrentScenePlaybackFinished),
                        statisticsResult.Subscribe(OnStatsResultChanged));
                }

                // The new scene's CanPlay, or false when there is none, is queued on the calling
                // thread's dispatcher instead of being pushed inline, so the command state updates
                // after the setter returns.
                Dispatcher.CurrentDispatcher.InvokeAsync(() => { canPlay.OnNext(value != null && value.CanPlay); });
            }
        }

        public ICommand RewindCommand => rewindCommand;

        public ICommand PlaybackToggleCommand => playbackToggleCommand;


        public double Progress
        {
            get { return currentScene?.Progress ?? 0; }
            set
            {
                if (currentScene == null)
                    return;

                // Progress is a fraction of the scene length: with a 120-second scene, setting
                // 0.25 seeks to 30 seconds. Nothing is stored here, and the getter reflects the
                // new position once the scene's Progress changes.
                var realTime = value * currentScene.Length;
                playerRemoteControl.SeekScene(realTime);
            }
        }

        public bool IsPlaying => CurrentScene?.IsPlaying ?? false;

        /// <summary>
        /// CurrentTime is read as seconds.
        /// </summary>
        public TimeSpan ProgressTime => CurrentScene != null
            ? TimeSpan.FromSeconds(CurrentScene.CurrentTime)
            : TimeSpan.Zero;

        public ILocalized<string> Title => CurrentScene?.Title ?? LocalizedExtensions.ToConstantLocalized(string.Empty);

        public override void OnOpen()
        {
            base.OnOpen();

            volumeControl.PropertyChanged += OnVolumeControlNotification;

            // Commands are wired on open rather than in the constructor; the subscriptions are
            // released on close.
            commandSubscriptions.Disposable = new CompositeDisposable(
                rewindCommand.Subscribe(_ => { PlayFromBeginningAction(); }),
                playbackToggleCommand.Subscribe(_ => { PlayPauseAction(); }));

            // Handlers are attached before UpdateActiveScene, so a scene change reported after
            // this point is not missed.
            playerRemoteControl.PropertyChanged += OnPlayerRemoteControlPropertyChanged;

            // Picks up the scene that was already current before the handler existed.
            UpdateActiveScene();
        }

        public override void OnClose()
        {
            // The handlers are detached and all three SerialDisposables are cleared, which
            // disposes their subscriptions; a later OnOpen rewires the commands and the scene.
            playerRemoteControl.PropertyChanged -= OnPlayerRemoteControlPropertyChanged;
            volumeControl.PropertyChanged -= OnVolumeControlNotification;
            sceneSubscriptions.Disposable = null;
            statisticsResultSubscription.Disposable = null;
            commandSubscriptions.Disposable = null;

            base.OnClose();
        }


        private void OnCurrentScenePlaybackFinished(EventPattern<object> ignored)
        {
            (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.SendStoppedMessage();
        }

        private void OnVolumeControlNotification(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only IsMuted and MasterVolume are expected from the volume control; any other
                // property name throws.
                case "IsMuted":
                    this.RaisePropertyChanged("IsMuted");
                    // The IsMuted getter also counts zero volume as muted, so the remote control
                    // is notified only when the control is unmuted and the volume is above zero.
                    if (!IsMuted)
                        playerRemoteControl.NotifyUnMuted();
                    break;

                case "MasterVolume":
                    this.RaisePropertyChanged("MasterVolumeLevel");
                    this.RaisePropertyChanged("IsMuted");
                    break;

                default:
                    throw new ArgumentException($"Unexpected value '{e.PropertyName}'");
            }
        }

        private void OnPlayerRemoteControlPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // All other property changes of the remote control are ignored.
                case nameof(IPlayerRemoteControl.CurrentScene):
                    UpdateActiveScene();
                    break;
            }
        }

        private void OnStatsResultChanged(IStatisticsResult result)
        {
            // Both collections are sized to result.Length up front and filled by index as the
            // sequences emit. The fields point to them before subscribing, so bindings and later
            // writes target the same instances.
            var timeData = new BatchUpdatableCollection<float>(result.Length);
            var freqData = new BatchUpdatableCollection<float[]>(result.Length);
            timeAmplitudeData = timeData;
            frequencyAmplitudeData = freqData;

            statisticsResultSubscription.Disposable = new CompositeDisposable
            {
                result.TimeAmplitudeSequence
                    .Buffer(10)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(values =>
                    {
                        timeData.DelayNotifications();
                        foreach (var v in values)
                            timeData[v.Item1] = v.Item2;
                        timeData.RestoreNotifications();
                    }),
                result.FrequencyAmplitudeSequnece
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(values =>
                    {
                        // Each frequency frame is written at its index, and both properties are
                        // raised because the frame under the current progress position may be the
                        // one that just arrived.
                        freqData[values.Item1] = values.Item2;
                        this.RaisePropertyChanged(nameof(FrequencyAmplitudeData));
                        this.RaisePropertyChanged(nameof(CurrentFrequencyAmplitudeValues));
                    })
            };
            // Raised right away, so bindings switch to the new collections while they are still
            // unfilled.
            this.RaisePropertyChanged(nameof(FrequencyAmplitudeData));
            this.RaisePropertyChanged(nameof(TimeAmplitudeData));
        }

        private void PlayFromBeginningAction()
        {
            // Only seeks to 0; PlayScene is not called, so the play state is left unchanged.
            playerRemoteControl.SeekScene(0);
        }

        private void PlayPauseAction()
        {
            // Toggles according to the scene's current IsPlaying state.
            if (CurrentScene.IsPlaying)
                playerRemoteControl.PauseScene(true);
            else
                playerRemoteControl.PlayScene(true);
        }

        private void UpdateActiveScene()
        {
            // Setting CurrentScene swaps the subscriptions. Then the cached tag texts are cleared
            // and every scene-derived property, including Loop, is raised so that bindings read
            // them again.
            CurrentScene = playerRemoteControl.CurrentScene;

            nonRegularTagsText = null;
            regularTagsText = null;

            this.RaisePropertyChanged(nameof(Title));
            this.RaisePropertyChanged(nameof(RegularTagsText));
            this.RaisePropertyChanged(nameof(NonRegularTagsText));

            this.RaisePropertyChanged(nameof(Progress));
            this.RaisePropertyChanged(nameof(ProgressTime));

            this.RaisePropertyChanged(nameof(Loop));
            this.RaisePropertyChanged(nameof(IsSceneActive));
            this.RaisePropertyChanged(nameof(IsPlaying));
        }
    }
}
