/*
 * Gives callers one place to drive the player: scene and sound commands are forwarded to IPlayer.
 * Scene commands can also report to the current integration when it is a legacy Genie integrator,
 * and they write user-activity traces. The player's current scene and playing flag are mirrored as
 * reactive properties, and CurrentSound change notifications are re-raised from the player. It
 * also keeps the audio device and audio settings in step. The constructor picks a starting device.
 * A device change selects or creates that device's configuration and makes it current. A
 * configuration change switches the player's output only when it belongs to the device in use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Integration.Integrators;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using ReactiveUI;

namespace Syrora.SoundStudio.Logic
{
    [Component(Lifecycle.Singleton, Ownership.External)]
    public sealed class PlayerRemoteControl : ReactiveObject, IPlayerRemoteControl
    {
        /// <summary>
        /// Static, so one logger is shared by every instance.
        /// </summary>
        private static readonly Logger<PlayerRemoteControl> Logger = new NLogLogger<PlayerRemoteControl>();

        /// <summary>
        /// Dependencies come in through the constructor and are never reassigned.
        /// </summary>
        private readonly IPlayer player;
        private readonly IIntegrationManager integrationManager;
        private readonly IAudioDeviceService audioDeviceService;
        private readonly IUserTrackingInfo userInfo;
        private readonly IAudioSettingsManager audioSettings;
        private readonly IHcpSettingsManager hcpSettings;

        /// <summary>
        /// Backs CurrentScene, fed from player.CurrentScene by the WhenAnyValue pipeline set up in
        /// the constructor.
        /// </summary>
        private readonly ObservableAsPropertyHelper<ObservableScene> currentSceneHelper;
        private readonly ObservableAsPropertyHelper<bool> currentSoundPlayingHelper;

        public PlayerRemoteControl(
            IPlayer player,
            IIntegrationManager integrationManager,
            IAudioDeviceService audioDeviceService,
            IUserTrackingInfo userInfo,
            IAudioSettingsManager audioSettings,
            IHcpSettingsManager hcpSettings)
        {
            this.player = player;
            this.integrationManager = integrationManager;
            this.audioDeviceService = audioDeviceService;
            this.userInfo = userInfo;
            this.audioSettings = audioSettings;
            this.hcpSettings = hcpSettings;
            // ToProperty exposes the player's playing flag as CurrentSoundPlaying and raises
            // change notifications on this object when it changes.
            currentSoundPlayingHelper = this.WhenAnyValue(rc => rc.player.CurrentSoundPlaying).ToProperty(this, rc => rc.CurrentSoundPlaying);
            // WhenAnyValue emits the current value on subscribe and again on every change, so a
            // scene that cannot play triggers a Genie stopped message straight away.
            this.WhenAnyValue(rc => rc.player.CurrentScene.CanPlay).Subscribe(OnCurrentSceneCanPlayChanged);
            currentSceneHelper = this.WhenAnyValue(rc => rc.player.CurrentScene).ToProperty(this, rc => rc.CurrentScene);
            // Device-change events are marshalled onto the main-thread scheduler before
            // OnCurrentDeviceChanged runs.
            Observable.FromEventPattern(eh => audioDeviceService.CurrentDeviceChanged += eh, eh => audioDeviceService.CurrentDeviceChanged -= eh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnCurrentDeviceChanged);
            // Settings changes are routed to AudioSettingsOnConfigurationChanged, which may switch
            // the player's output device.
            audioSettings.ConfigurationChanged += AudioSettingsOnConfigurationChanged;
            ((INotifyPropertyChanged)player).PropertyChanged += OnPlayerPropertyChanged;
            // Runs after every subscription is attached, so any device-change event it causes is
            // handled like a later one.
            InitializePlayer(audioSettings.AudioData.CurrentConfiguration);
        }

        public ObservableScene CurrentScene => currentSceneHelper.Value;
        public ObservableSoundInScene CurrentSound => player.CurrentSound;
        public bool CurrentSoundPlaying => currentSoundPlayingHelper.Value;

        /// <summary>
        /// Switches scenes in three steps: tell Genie the old scene stopped, stop the current sound
        /// and change the scene, then send the new caption.
        /// </summary>
        public void LoadScene(ObservableScene scene, bool informGenie = true)
        {
            // CurrentScene still holds the previous scene here, so a stopped message goes out only
            // if the outgoing scene was playing.
            if (informGenie && CurrentScene != null && CurrentScene.IsPlaying)
            {
                (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.SendStoppedMessage();
            }

            // Stops any single sound before the scene changes, so it cannot keep playing into the
            // new scene.
            player.StopCurrentSound();
            player.ChangeScene(scene);

            // With a null scene the caption sent is null.
            if (informGenie)
            {
                (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.SendCaptionChangedMessage(scene?.Title?.Value);
            }

            // Reads player.CurrentScene after the change, so the trace describes the newly loaded
            // scene; with no scene every value is null.
            Logger.TraceUser(
                userInfo.UserId,
                nameof(LoadScene),
                "SceneLoaded",
                "UserActivity",
                new[]
                {
                    new KeyValuePair<string, object>("SceneName", player.CurrentScene?.Title?.InvariantValue),
                    new KeyValuePair<string, object>("SceneId", player.CurrentScene?.Id),
                    new KeyValuePair<string, object>("SceneIsPreset", player.CurrentScene?.IsPreset)
                });
        }

        /// <summary>
        /// Plays the scene the player already holds, after stopping any single sound that is
        /// playing.
        /// </summary>
        public void PlayScene(bool informGenie = true)
        {
            player.StopCurrentSound();
            player.Play();

            // Play statistics are recorded only when a scene is loaded.
            if (player.CurrentScene != null)
            {
                hcpSettings.UpdateScenePlay(player.CurrentScene);
            }

            // Sends the caption before the playing message, both only when the current integrator
            // is a legacy Genie integrator.
            if (informGenie)
            {
                var legacyGenieInterfaceIntegrator = integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator;
                legacyGenieInterfaceIntegrator?.SendCaptionChangedMessage(CurrentScene?.Title?.Value);
                legacyGenieInterfaceIntegrator?.SendPlayingMessage();
            }

            Logger.TraceUser(
                userInfo.UserId,
                nameof(PlayScene),
                "ScenePlayed",
                "UserActivity",
                new[]
                {
                    new KeyValuePair<string, object>("SceneName", player.CurrentScene?.Title?.InvariantValue),
                    new KeyValuePair<string, object>("SceneId", player.CurrentScene?.Id),
                    new KeyValuePair<string, object>("SceneIsPreset", player.CurrentScene?.IsPreset)
                }
            );
        }

        /// <summary>
        /// Same flow as the parameterless overload, but the player is given the scene to play.
        /// </summary>
        public void PlayScene(ObservableScene scene, bool informGenie = true)
        {
            player.StopCurrentSound();
            player.Play(scene);

            if (player.CurrentScene != null)
            {
                hcpSettings.UpdateScenePlay(player.CurrentScene);
            }

            if (informGenie)
            {
                var legacyGenieInterfaceIntegrator = integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator;
                legacyGenieInterfaceIntegrator?.SendCaptionChangedMessage(CurrentScene?.Title?.Value);
                legacyGenieInterfaceIntegrator?.SendPlayingMessage();
            }

            Logger.TraceUser(
                userInfo.UserId,
                nameof(PlayScene),
                "ScenePlayed",
                "UserActivity",
                new[]
                {
                    new KeyValuePair<string, object>("SceneName", player.CurrentScene?.Title?.InvariantValue),
                    new KeyValuePair<string, object>("SceneId", player.CurrentScene?.Id),
                    new KeyValuePair<string, object>("SceneIsPreset", player.CurrentScene?.IsPreset)
                }
            );
        }

        /// <summary>
        /// Passes straight to the player, with no Genie message and no trace.
        /// </summary>
        public void SeekScene(double time)
        {
            player.Seek(time);
        }

        /// <summary>
        /// Pauses, then reports to Genie and logs only the scene id.
        /// </summary>
        public void PauseScene(bool informGenie = true)
        {
            player.Pause();

            if (informGenie)
            {
                (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.SendPausedMessage();
            }

            Logger.TraceUser(
                userInfo.UserId,
                nameof(PauseScene),
                "ScenePaused",
                "UserActivity",
                new[]
                {
                    new KeyValuePair<string, object>("SceneId", player.CurrentScene?.Id)
                }
            );
        }

        /// <summary>
        /// Stops through player.Stop, unlike StopSound, which only stops the current sound, then
        /// reports to Genie and logs the scene id.
        /// </summary>
        public void StopScene(bool informGenie = true)
        {
            player.Stop();

            if (informGenie)
            {
                (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.SendStoppedMessage();
            }

            Logger.TraceUser(
                userInfo.UserId,
                nameof(StopScene),
                "SceneStopped",
                "UserActivity",
                new[]
                {
                    new KeyValuePair<string, object>("SceneId", player.CurrentScene?.Id)
                }
            );
        }

        /// <summary>
        /// Unlike the scene methods, this does not stop the current sound first, and it sends no
        /// Genie message or trace.
        /// </summary>
        public void PlaySound(ObservableSoundInScene sound)
        {
            player.Play(sound);
        }

        public void StopSound()
        {
            player.StopCurrentSound();
        }

        /// <summary>
        /// Forwards to the player with the given device configuration for that channel.
        /// </summary>
        public void PlayOnChannel(ObservableSound sound, int channel, ObservableAudioDeviceConfiguration configuration)
        {
            player.PlayOnChannel(sound, channel, configuration);
        }

        /// <summary>
        /// Notify user un-muted
        /// </summary>
        public void NotifyUnMuted()
        {
            player?.NotifyUnMuted();
        }

        /// <summary>
        /// Example: if the configuration names device X and X is among the active devices, X
        /// becomes current. Otherwise the default device is used. If that default is not active,
        /// the first active device, or null when none exist, is used.
        /// </summary>
        private void InitializePlayer(ObservableAudioDeviceConfiguration configuration)
        {
            var desiredDevice = audioDeviceService.ActiveDevices.FirstOrDefault(d => d.DeviceId == configuration?.AudioDeviceId) ?? audioDeviceService.DefaultDevice;
            // With no match and no default device, the current device is left unchanged.
            if (desiredDevice == null)
            {
                return;
            }
            if (desiredDevice.IsActive)
            {
                audioDeviceService.CurrentDevice = desiredDevice;
            }
            else
            {
                audioDeviceService.CurrentDevice = audioDeviceService.ActiveDevices.FirstOrDefault();
            }
        }

        /// <summary>
        /// Only a change to false is reported; becoming playable again sends nothing.
        /// </summary>
        private void OnCurrentSceneCanPlayChanged(bool canPlay)
        {
            if (!canPlay)
            {
                (integrationManager.CurrentIntegrator as ILegacyGenieInterfaceIntegrator)?.SendStoppedMessage();
            }
        }

        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matching on this name works because CurrentSound reads straight from the player, so
            // the player's notification is repeated under the same name.
            if (e.PropertyName == nameof(PlayerRemoteControl.CurrentSound))
            {
                this.RaisePropertyChanged(nameof(PlayerRemoteControl.CurrentSound));
            }
        }

        private void OnCurrentDeviceChanged(EventPattern<object> args)
        {
            // Expects CurrentDevice to be non-null when the event fires.
            var device = audioDeviceService.CurrentDevice;
            // SingleOrDefault throws if two saved configurations share the device id; with none, a
            // new configuration is created from the device.
            var configuration = audioSettings.AudioData.Devices.SingleOrDefault(c => c.AudioDeviceId == device.DeviceId) ?? device.CreateConfiguration();
            // If this raises ConfigurationChanged, the handler below switches the player to the
            // device.
            audioSettings.SetAsCurrent(configuration);
        }

        private void AudioSettingsOnConfigurationChanged(object sender, EventArgs<ObservableAudioDeviceConfiguration> eventArgs)
        {
            // Changes to configurations of other devices are ignored, so the player only follows
            // settings for the device it is using.
            if (audioDeviceService.CurrentDevice.DeviceId == eventArgs.Value.AudioDeviceId)
            {
                player.SwitchAudioDevice(eventArgs.Value);
            }
        }
    }
}
