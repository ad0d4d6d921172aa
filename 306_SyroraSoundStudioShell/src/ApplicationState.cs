/*
 * Implements IApplicationState as a single shared object that turns shell-level requests into
 * calls on injected services for scene editing, page navigation, master volume, the player remote
 * control, the data repository, dialogs, culture and settings. The read-only properties hold no
 * state of their own and query those services on every access. PlaySoundOrScene looks an id up
 * first as a scene, then as a sound, and otherwise shows an error dialog when one can be shown.
 * ChangeCulture applies one culture name to the UI culture and then to the content culture, each
 * only if that culture is installed.
 */
using System;
using System.Linq;
using System.Windows;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Logic;
using Syrora.SoundStudio.UI.Pages.Scenes;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.Shell
{
    [Component(Lifecycle.Singleton, ownership: Ownership.External)]
    internal class ApplicationState : IApplicationState
    {
        public ApplicationState(IEditedScenesManager editedSceneManager,
            INavigationService navigationService,
            IVolumeControl volumeControl,
            IPlayerRemoteControl playerRemoteControl,
            IUnifiedDataRepository unifiedDataRepository,
            IMessageDialogService messageDialogService,
            ICultureInfoProvider cultureInfoProvider,
            IHcpSettingsManager settingsManager,
            ICurrentCultureManager currentCultureManager,
            IAudioDeviceService audioDeviceService,
            IAudioDeviceMonitor audioDeviceMonitor)
        {

            this.editedSceneManager = editedSceneManager;
            this.navigationService = navigationService;
            this.volumeControl = volumeControl;
            this.playerRemoteControl = playerRemoteControl;
            this.unifiedDataRepository = unifiedDataRepository;
            this.messageDialogService = messageDialogService;
            this.cultureInfoProvider = cultureInfoProvider;
            this.settingsManager = settingsManager;
            this.currentCultureManager = currentCultureManager;
            this.audioDeviceService = audioDeviceService;
            this.audioDeviceMonitor = audioDeviceMonitor;
        }

        public bool HasAnyUnsavedChanges
        {
            get
            {
                Logger.Debug("HasAnyUnsavedChanges");
                var scenes = editedSceneManager.Scenes;
                // A null Scenes collection counts as no unsaved changes. Otherwise a single scene
                // with IsDirty set is enough to make this true.
                return scenes != null && scenes.Any(x => x.IsDirty);
            }
        }

        public bool IsAnySceneOpened
        {
            get
            {
                Logger.Debug("IsAnySceneOpened");
                // True as soon as the edited-scene manager holds at least one scene.
                return !editedSceneManager.IsEmpty;
            }
        }

        public bool IsPlayingAvailable
        {
            get
            {
            	// Playback is offered only when the device-change dialog is not showing and at
            	// least one audio device is active. An empty ActiveDevices list makes this false.
            	return !audioDeviceMonitor.IsChangeDeviceDialogBeingDisplayed && audioDeviceService.ActiveDevices.Any();
            }
        }

        public bool IsPlaying
        {
            get
            {
                Logger.Debug("IsPlaying");
                // With no scene loaded in the player this reports false, so CurrentScene is never
                // dereferenced while null.
                return playerRemoteControl.CurrentScene != null && playerRemoteControl.CurrentScene.IsPlaying;
            }
        }

        public ObservableScene CurrentScene
        {
            get
            {
                Logger.Debug("CurrentScene");
                // May be null when the player has no scene loaded.
                return playerRemoteControl.CurrentScene;
            }
        }

        public void LoadBrandTheme(Uri uri)
        {
            Logger.Debug("LoadBrandTheme");
            if (Application.Current == null)
                return;
            // Requires at least one merged dictionary and treats the first one as the current
            // brand theme. It is captured before the new dictionary is added so it can be removed
            // afterwards.
            var oldBrandTheme = Application.Current.Resources.MergedDictionaries[0];
            // A null uri selects the neutral theme packaged with the application.
            if (uri == null)
            {
                Logger.Debug("LoadBrandTheme", "Loading neutral theme...");
                uri = new Uri("pack://application:,,,/SoundStudio;component/Themes/NeutralTheme.xaml");
            }

            Logger.Debug("LoadBrandTheme", $"{nameof(uri)}: {uri}");
            // The new theme is added before the old one is removed, so keys defined in both stay
            // available between the two calls. The new dictionary is appended at the end of the
            // list.
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
            Application.Current.Resources.MergedDictionaries.Remove(oldBrandTheme);
        }

        public void OpenNewScene()
        {
            Logger.Debug("OpenNewScene");
            // Creates and activates an empty scene, then blocks on the navigation task's Result
            // before switching the scenes page into editor mode.
            editedSceneManager.EditNewScene(SceneEditOptions.Activate);
            ((ScenesPageVm) navigationService.NavigateToPage<ScenesPageVm>().Result.NewViewModel).IsEditor = true;
        }

        public void ChangeMasterVolume(double volume)
        {
            Logger.Debug("ChangeMasterVolume");
            // The double value is narrowed to float. Setting any volume also clears a mute.
            volumeControl.MasterVolume = (float) volume;
            volumeControl.IsMuted = false;
        }

        public void Play(bool informGenie)
        {
            Logger.Debug("Play");
            playerRemoteControl.PlayScene(informGenie);
        }

        public void Pause(bool informGenie)
        {
            Logger.Debug("Pause");
            playerRemoteControl.PauseScene(informGenie);
        }

        public void Stop(bool informGenie)
        {
            Logger.Debug("Stop");

            // Stopping is followed by a seek to position 0, so the next Play starts from the
            // beginning.
            playerRemoteControl.StopScene(informGenie);
            playerRemoteControl.SeekScene(0);
        }

        public void PlaySoundOrScene(Guid soundOrSceneId)
        {
            Logger.Debug("PlaySoundOrScene", $"{nameof(soundOrSceneId)}: {soundOrSceneId}");

            // The id is tried as a scene first. Only if this lookup gives no ObservableScene is it
            // tried as a sound, and only if both miss is the error dialog shown.
            var scene = unifiedDataRepository.Scenes.Get(soundOrSceneId);

            if (scene is ObservableScene)
            {
                Logger.Debug("PlaySoundOrScene", "Scene found.");
                playerRemoteControl.LoadScene(scene, true);
                // Navigation runs asynchronously and IsEditor is set only if it succeeded. The
                // seek and play below do not wait for it.
                navigationService.NavigateToPage<ScenesPageVm>()
                    .ContinueWith(task =>
                    {
                        if (task.Result.Succeded)
                            ((ScenesPageVm)task.Result.NewViewModel).IsEditor = true;
                    });
                // Rewinds the loaded scene to the start and plays it, passing true as informGenie.
                playerRemoteControl.SeekScene(0);
                playerRemoteControl.PlayScene(true);
            }
            else
            {
                ObservableSound sound = unifiedDataRepository.Sounds.Get(soundOrSceneId);
                if (sound is ObservableSound)
                {

                    Logger.Debug("PlaySoundOrScene", "Sound found.");
                    // A single sound is played by wrapping it in a new, activated scene that holds
                    // just that sound.
                    ObservableScene newScene = editedSceneManager.EditNewScene(SceneEditOptions.Activate);
                    newScene.Sounds.Add(new ObservableSoundInScene(sound, 0.5, 0.5, 0));
                    navigationService.NavigateToPage<ScenesPageVm>()
                        .ContinueWith(task =>
                        {
                            if (task.Result.Succeded)
                                ((ScenesPageVm)task.Result.NewViewModel).IsEditor = true;
                        });
                    // Edits the new scene again with Activate after the sound was added and
                    // navigation was requested.
                    editedSceneManager.Edit(newScene, SceneEditOptions.Activate);
                }
                else
                {
                    Logger.Debug("PlaySoundOrScene", "Neither scene nor sound found!");
                    // The dialog appears only when the service reports that it can show one.
                    // Otherwise the miss is only logged.
                    if (messageDialogService.CanShowDialog())
                    {
                        // The button text, title and message all come from the current localized
                        // MenuResources.
                        var button = new MessageDialogButton(MenuResources.Current.IntegrationNeitherSceneNorSoundFoundErrorConfirmButton.Value);
                        messageDialogService.ShowDialog(MenuResources.Current.IntegrationNeitherSceneNorSoundFoundErrorTitle.Value,
                            MenuResources.Current.IntegrationNeitherSceneNorSoundFoundErrorMessage.Value, button);
                    }
                }
            }
        }

        public void ChangeCulture(string cultureName)
        {
            // The UI culture is applied before the content culture. Each is looked up separately,
            // so a name installed for only one of them changes only that one.
            ChangeUICulture(cultureName);
            ChangeContentCulture(cultureName);
        }

        private void ChangeUICulture(string cultureName)
        {
            // Matches names ignoring case, so "DE-de" finds "de-DE". The installed culture's own
            // spelling is what gets stored.
            var uiCulture =
                cultureInfoProvider.GetInstalledUICultures()
                    .FirstOrDefault(c => c.Name.Equals(cultureName, StringComparison.InvariantCultureIgnoreCase));
            if (uiCulture != null)
            {
                Logger.Debug($"Changing UI Culture to '{cultureName}'.");
                // The name is saved in settings first and then the culture is made current.
                settingsManager.HcpData.ApplicationCulture = uiCulture.Name;
                currentCultureManager.UiCulture = uiCulture;
            }
            else
            {
                // An unknown name leaves both the saved setting and the current UI culture
                // unchanged.
                Logger.Debug($"'{cultureName}' culture not found among installed UI cultures.");
            }
        }

        private void ChangeContentCulture(string cultureName)
        {
            // Same lookup as for the UI culture, but over the installed content cultures.
            var contentCulture =
                cultureInfoProvider.GetInstalledContentCultures()
                    .FirstOrDefault(c => c.Name.Equals(cultureName, StringComparison.InvariantCultureIgnoreCase));
            if (contentCulture != null)
            {
                Logger.Debug($"Changing Content Culture to '{cultureName}'.");
                // The name is saved in settings first and then made the current content culture.
                settingsManager.HcpData.ContentCulture = contentCulture.Name;
                currentCultureManager.ContentCulture = contentCulture;
            }
            else
            {
                Logger.Debug($"'{cultureName}' culture not found among installed Content cultures.");
            }
        }

        /// <summary>
        /// One logger shared by all instances and tagged with this type.
        /// </summary>
        private static readonly Logger<ApplicationState> Logger = new NLogLogger<ApplicationState>();
        private readonly IEditedScenesManager editedSceneManager;
        private readonly INavigationService navigationService;
        private readonly IVolumeControl volumeControl;
        private readonly IPlayerRemoteControl playerRemoteControl;
        private readonly IUnifiedDataRepository unifiedDataRepository;
        private readonly IMessageDialogService messageDialogService;
        private readonly ICultureInfoProvider cultureInfoProvider;
        private readonly IHcpSettingsManager settingsManager;
        private readonly ICurrentCultureManager currentCultureManager;
        private readonly IAudioDeviceService audioDeviceService;
        private readonly IAudioDeviceMonitor audioDeviceMonitor;
    }
}
