/*
 * Connects an audio player panel to a shared sound manager. Commands send play, pause, resume,
 * stop, loop and mute requests to the manager. The manager's status-changed events come back to
 * update the playback status, sound id, loop check, volume and mute flag shown here. Initialize
 * copies the manager's current status once, and after that only events keep the view model in
 * step. Every command except Close is disabled while remote assistance is on or while the
 * programmer condition read at Initialize holds, and turning remote assistance on stops playback.
 */
namespace Galmeria.Phoenix.GenieViews.AudioPlayer
{
    #region



    using Application.ApplicationCore;
    using ApplicationService.LoggingService;
    using CommonUI;
    using CommonUI.Support;
    using Composition;
    using System;
    using Application.RemoteAssistance.StateController;

    #endregion

    /// <summary>
    ///     AudioPlayerView viewmodel
    /// </summary>
    [Export(typeof(AudioPlayerViewModel), IsSingleton = false)]
    public class AudioPlayerViewModel : PhoenixViewModelBase, ILoggable
    {
        #region Fields

        /// <summary>
        /// The services arrive as Lazy wrappers, so each one is resolved on its first .Value access
        /// rather than at construction.
        /// </summary>
        private readonly Lazy<IConfirmationService> confirmationService;

        private readonly Lazy<ISoundManager> soundManager;

        private readonly Lazy<ISoundStudioIntegration> soundStudioIntegration;

        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;

        /// <summary>
        /// Last playback status reported by the sound manager; it decides whether Play resumes or
        /// starts, and it feeds the predicates of Play, Pause and Stop.
        /// </summary>
        private SoundPlaybackStatus playbackStatus;

        /// <summary>
        /// Backing field for Volume; OnSoundManagerStateChanged also writes it directly, so a
        /// volume the manager reports is not sent back to it.
        /// </summary>
        private Double volume;

        /// <summary>
        /// Read only once, in Initialize, from the condition
        /// "IsTelririaProgrammerInOffsiteSession"; this class picks up no later change of that
        /// condition.
        /// </summary>
        private Boolean isTelririaProgrammerInRemote;
        
        /// <summary>
        /// Optional import; when no logger is supplied it stays null and Logging returns null.
        /// </summary>
        private readonly Lazy<ILogging<AudioPlayerViewModel>> logging;

        #endregion

        #region Properties

        public IUICommand OpenSoundStudioCommand { get; private set; }

        public IUICommand PlayCommand { get; private set; }

        public IUICommand PauseCommand { get; private set; }

        public IUICommand StopCommand { get; private set; }

        public IUICommand RepeatCommand { get; private set; }

        public IUICommand MuteCommand { get; private set; }

        public IUICommand CloseCommand { get; private set; }

        /// <summary>
        ///     Gets or sets the SoundId to play
        /// </summary>
        [LanguageChangeAware]
        public String SoundId
        {
            get { return GetBackingValue<String>(); }

            set { SetBackingValue(value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether it is requested to show the module
        /// </summary>
        public Boolean ShowAudioPlayer
        {
            get { return GetBackingValue<Boolean>(); }

            set { SetBackingValue<Boolean>(value); }
        }

        public Double Volume
        {
            get
            {
                return volume;
            }
            set
            {
                // Values closer than Double.Epsilon count as equal, so setting the same volume
                // again neither reaches the sound manager nor raises a notification. For example,
                // 0.5 to 0.5 does nothing, while 0.5 to 0.7 sets the manager volume to 0.7 and
                // notifies.
                if (Math.Abs(volume - value) > Double.Epsilon)
                {
                    volume = value;
                    soundManager.Value.Volume = volume;
                    RaisePropertyChanged(
                        nameof(Volume),
                        "Volume");
                }
            }
        }

        /// <summary>
        /// Mirrors the manager's mute flag and is set only from status events; the Mute command
        /// toggles the manager rather than this property.
        /// </summary>
        public Boolean IsMuted
        {
            get { return GetBackingValue<Boolean>(); }

            set { SetBackingValue(value); }
        }

        public Boolean CanChangeVolume
        {
            get 
            {
                // Uses the same remote-assistance and programmer conditions as the command
                // predicates; OnRemoteAssistanceOnOffChanged raises its change notification,
                // because it has no backing value of its own.
                return remoteAssistanceStatus.Value.IsOff
                       && !isTelririaProgrammerInRemote;
            }
        }

        public ILogging Logging => logging?.Value;
        #endregion

        /// <summary>
        ///     Initializes a new instance of the AudioPlayerViewModel class
        /// </summary>
        /// <param name="confirmationService"></param>
        /// <param name="soundManager"></param>
        /// <param name="soundStudioIntegration"></param>
        /// <param name="remoteAssistanceStatus"></param>
        /// <param name="viewModelSupport"></param>
        /// <param name="logging">Log</param>
        [ImportingConstructor]
        public AudioPlayerViewModel(Lazy<IConfirmationService> confirmationService,
                                    Lazy<ISoundManager> soundManager,
                                    Lazy<ISoundStudioIntegration> soundStudioIntegration,
                                    Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
                                    IViewModelSupport viewModelSupport, [Instance(IsOptional = true)] Lazy<ILogging<AudioPlayerViewModel>> logging = null) :
            base(viewModelSupport)
        {
            this.logging = logging;
            this.confirmationService = confirmationService;
            this.soundManager = soundManager;
            this.soundStudioIntegration = soundStudioIntegration;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
        }

        /// <summary>
        ///     Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            playbackStatus = soundManager.Value.Status.PlaybackStatus;
            SoundId = soundManager.Value.Status.SoundId;
            // RepeatCommand is dereferenced here, so AddCommands must have created the commands
            // before Initialize reaches this line.
            RepeatCommand.IsChecked = soundManager.Value.Status.Looping;
            // Goes through the Volume setter, so a status volume that differs from the current
            // field (0 at first) is written back to the manager and notified.
            Volume = soundManager.Value.Status.Volume;
        }

        /// <summary>
        ///     Called to add commands
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            OpenSoundStudioCommand = soundStudioIntegration.Value.CreateOrGetOpenSoundStudioCommand();
            // Play and Pause take a third predicate that looks only at playbackStatus. It is
            // separate from their enabling predicates, which also check remote assistance and the
            // programmer condition.
            PlayCommand = new UICommand(Play, CanPlay, IsPlayAvailable) { Id = "AudioPlayer.Play", GraphicKey = "AudioPlayer.Play" };
            PauseCommand = new UICommand(Pause, CanPause, IsPauseAvailable) { Id = "AudioPlayer.Pause", GraphicKey = "AudioPlayer.Pause" };
            StopCommand = new UICommand(Stop, CanStop) { Id = "AudioPlayer.Stop", GraphicKey = "AudioPlayer.Stop" };
            RepeatCommand = new UICommand(Repeat, CanRepeat) { Id = "AudioPlayer.Repeat", GraphicKey = "AudioPlayer.Repeat" };
            MuteCommand = new UICommand(Mute, CanMute) { Id = "AudioPlayer.Mute" };
            CloseCommand = new UICommand(Close) { Id = "AudioPlayer.Close" };
        }

        /// <summary>
        ///     Susbscribe for events
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<SoundManagerErrorEvent>(OnSoundManagerError);
            SubscribeToEvent<SoundManagerStatusChangedEvent>(OnSoundManagerStateChanged);
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
        }

        /// <summary>
        ///     Unsubscribe for events
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<SoundManagerErrorEvent>(OnSoundManagerError);
            UnsubscribeFromEvent<SoundManagerStatusChangedEvent>(OnSoundManagerStateChanged);
            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
        }

        private void OnSoundManagerError(SoundManagerErrorEvent e)
        {
            this.Log().Warn("Sound error occured", e.Exception);
            // Clearing SoundId makes CanPlay and CanStop return false until a status event brings
            // a new sound id.
            SoundId = null;
            // The dialog offers a single "Ok" button whose handler does nothing, so the user can
            // only acknowledge the error.
            var buttonHandler = new System.Collections.Generic.Dictionary<string, Action> {{"Ok", () => { }}};
            confirmationService.Value.RequestConfirmation(buttonHandler, "String.AudioPlayer.SoundError.Title", "String.AudioPlayer.SoundError.Message");
        }
        
        private void Play()
        {            
            // A paused sound resumes where it stopped; any other status, such as Stopped, starts
            // SoundId from the beginning.
            if (playbackStatus == SoundPlaybackStatus.Paused)
            {
                soundManager.Value.Resume();
            }
            else
            {            
                soundManager.Value.Play(SoundId);             
            }
        }

        private Boolean CanPlay()
        {
            // Play needs a non-empty sound id, remote assistance off and the programmer condition
            // false; IsPlayAvailable checks the playback status separately.
            return !String.IsNullOrEmpty(SoundId) 
                && remoteAssistanceStatus.Value.IsOff
                && !isTelririaProgrammerInRemote;
        }

        private Boolean IsPlayAvailable()
        {
            return playbackStatus == SoundPlaybackStatus.Stopped
                   || playbackStatus == SoundPlaybackStatus.Paused;
        }
        
        private void Pause()
        {
            soundManager.Value.Pause();
        }

        private Boolean CanPause()
        {
            return playbackStatus == SoundPlaybackStatus.Playing
                   && remoteAssistanceStatus.Value.IsOff
                   && !isTelririaProgrammerInRemote;
        }

        private Boolean IsPauseAvailable()
        {
            return playbackStatus == SoundPlaybackStatus.Playing;
        }

        private void Stop()
        {
            soundManager.Value.Stop();
        }

        private Boolean CanStop()
        {
            // Stop is enabled for any status except Stopped while a sound id is set. For example,
            // Paused with sound id "x", remote assistance off and the condition false gives true.
            return !String.IsNullOrEmpty(SoundId)
                   && playbackStatus != SoundPlaybackStatus.Stopped
                   && remoteAssistanceStatus.Value.IsOff
                   && !isTelririaProgrammerInRemote;
        }

        private void Repeat()
        {
            // Flips the manager's looping flag; RepeatCommand.IsChecked follows only when the
            // manager reports its new status.
            soundManager.Value.Looping = !soundManager.Value.Looping;
        }

        private Boolean CanRepeat()
        {
            return remoteAssistanceStatus.Value.IsOff
                   && !isTelririaProgrammerInRemote;
        }

        private void Mute()
        {
            // Toggles mute on the manager; IsMuted here changes only when the next status event
            // reports the new value.
            soundManager.Value.IsMuted = !soundManager.Value.IsMuted;
        }

        private Boolean CanMute()
        {
            return remoteAssistanceStatus.Value.IsOff
                   && !isTelririaProgrammerInRemote;
        }

        private void Close()
        {
            // Runs the command registered as "CollapseAudioPlayerPanel" with a null parameter; if
            // GetCommand returns null, nothing happens.
            GetCommand("CollapseAudioPlayerPanel")?.Execute(null);
        }

        private void OnSoundManagerStateChanged(SoundManagerStatusChangedEvent e)
        {
            // The status is stored before RefreshCommands runs, so the predicates see the new
            // playback state.
            playbackStatus = e.Status.PlaybackStatus;

            if (SoundId != e.Status.SoundId)
            {
                SoundId = e.Status.SoundId;
            }

            if (e.Status.Looping != RepeatCommand.IsChecked)
            {
                RepeatCommand.IsChecked = e.Status.Looping;
            }

            if (Math.Abs(Volume - e.Status.Volume) > Double.Epsilon)
            {
                // Writing the field instead of the Volume property keeps the manager's own volume
                // from being sent back to it.
                volume = e.Status.Volume;
                RaisePropertyChanged(
                    nameof(Volume),
                    "OnSoundManagerStateChanged");
            }

            if (e.Status.IsMuted != IsMuted) IsMuted = e.Status.IsMuted;

            // Refreshing last lets each command re-evaluate its predicates against the values just
            // updated.
            RefreshCommands();
        }

        private void RefreshCommands()
        {
            OpenSoundStudioCommand.Refresh();
            PlayCommand.Refresh();
            PauseCommand.Refresh();
            StopCommand.Refresh();
            RepeatCommand.Refresh();
            MuteCommand.Refresh();
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // When remote assistance turns on, playback is stopped through the manager directly,
            // without checking CanStop; turning it off starts nothing.
            if (!e.IsRemoteAssistanceOff) Stop();
            RaisePropertyChanged(nameof(CanChangeVolume), "OnRemoteAssistanceOnOffChanged");
            RefreshCommands();
        }        
    }
}
