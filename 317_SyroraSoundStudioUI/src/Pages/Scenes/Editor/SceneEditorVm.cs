/*
 * View model for one open scene in the editor. It wraps an ObservableScene and exposes its sounds,
 * background, favourite flag and dirty or save state to the view, and it forwards user actions to
 * the repository, settings manager, player and scene logic. The constructor wires reactive
 * subscriptions to favourites, listener direction, scene changes and sound view-model changes, and
 * these mostly just re-raise property notifications. The host calls OnOpen when the editor is
 * shown and OnClose when it is hidden; these attach and detach the scene's PropertyChanged handler
 * and start or stop beaming to the customer view. Save and reset go through dialogs and end by
 * refreshing everything tied to the dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Autofac;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Observables.Hcp;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.ResetScene;
using Syrora.SoundStudio.UI.Dialogs.SaveScene;
using Syrora.SoundStudio.UI.Helpers;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Logic;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.BackgroundSelector;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    [Component]
    [DebuggerDisplay("Title = {Title.Value}, Id = {Id}")]
    public sealed class SceneEditorVm : ViewModel, ISupportsActivation, ISceneEditorVm
    {
        private static readonly Logger<SceneEditorVm> Log = new NLogLogger<SceneEditorVm>();
        /// <summary>
        /// Shared placeholder selector that comes first in AvailableBackgroundSounds.
        /// SelectedBackgroundSound returns it when no listed entry matches the scene's background.
        /// Because it is static, every editor shares the same instance.
        /// </summary>
        public static readonly BackgroundSelectorVm NullSound = new BackgroundSelectorVm(null, null);

        private readonly RelayCommand resetSceneCommand;
        private readonly RelayCommand saveSceneCommand;
        private readonly IReactiveDerivedList<SoundLocationVm> soundsDerivedList;
        private readonly IPlayerRemoteControl player;
        private readonly IHcpSettingsManager settings;
        private readonly ISceneLogic logic;
        private readonly IDialogService dialogs;
        private readonly IScenePicturesLogic pictures;
        private readonly IUnifiedDataRepository repository;
        private readonly BackgroundSelectorVm.Factory bgSoundFactory;
        private readonly IUserTrackingInfo userInfo;
        private readonly ObservableScene scene;
        private readonly IDisposable favoritesChanged;
        private readonly IDisposable hcpSettingsChanged;
        private readonly IDisposable backgroundChanged;

        /// <summary>
        /// Set when SaveScene runs with its warning flag. It suppresses ShowSaveWarning until the
        /// next successful save clears it.
        /// </summary>
        private bool isSaveWarningConfirmed;
        private SoundLocationVm selectedForegroundSound;
        /// <summary>
        /// Written only by SoundVmsChanged, since MovementStarted has no setter.
        /// </summary>
        private bool movementStarted;
        /// <summary>
        /// Built lazily once by AvailableBackgroundSounds and never reassigned, so backgrounds
        /// added to the repository afterwards do not show up in this editor.
        /// </summary>
        private IList<BackgroundSelectorVm> backgrounds;
        private bool droppingAfter;
        private bool droppingBefore;
        private bool isSoundListVisible;
        private bool isFirst;
        private bool isLibraryVisible;
        private bool indicateNotSelectedBackground;

        /// <summary>
        /// Delegate factory that takes only the scene; with Autofac, the remaining constructor
        /// parameters are resolved from the container.
        /// </summary>
        public delegate ISceneEditorVm Factory(ObservableScene scene);

        public ICommand DropCommand { get; }
        public ICommand DragOverCommand { get; }
        public RelayCommand<SoundLocationVm> DuplicateCommand { get; }
        public RelayCommand<SoundLocationVm> RemoveCommand { get; }
        public CustomerViewVm CustomerView { get; }

        public bool DroppingAfter
        {
            get { return droppingAfter; }
            set { this.RaiseAndSetIfChanged(ref droppingAfter, value); }
        }

        public bool IsPlaceholder { get; set; }

        public bool DroppingBefore
        {
            get { return droppingBefore; }
            set { this.RaiseAndSetIfChanged(ref droppingBefore, value); }
        }

        ViewModelActivator ISupportsActivation.Activator { get; }

        public SceneEditorVm(ObservableScene scene, IHcpSettingsManager settings, IDialogService dialogs, IPlayerRemoteControl player, ISceneLogic logic, IScenePicturesLogic pictures, IUnifiedDataRepository repository, BackgroundSelectorVm.Factory bgSoundFactory, IUserTrackingInfo userInfo, SceneLocationVm.Factory sceneLocationVmFactory, CustomerViewVm customerView, SoundLocationVm.Factory soundLocationVmFactory)
        {
            this.settings = settings;
            this.player = player;
            this.logic = logic;
            this.dialogs = dialogs;
            this.pictures = pictures;
            this.repository = repository;
            this.bgSoundFactory = bgSoundFactory;
            this.userInfo = userInfo;

            this.scene = scene;

            // Favourites live in the settings, not on the scene, so IsFavorite has to be
            // re-announced whenever that collection changes.
            this.favoritesChanged = settings.HcpData.FavoriteScenes.Changed
                .SubscribeOnUi(OnFavoritesChanged);
            // Reset and save share CanSaveScene, so both are enabled only while the scene is
            // dirty; InvalidateEverythingRelatedToSceneIsDirty makes them re-query.
            resetSceneCommand = new RelayCommand(
                                                 async () => await ResetScene(),
                                                 CanSaveScene);
            saveSceneCommand = new RelayCommand(
                                                async () => await SaveScene(),
                                                CanSaveScene);
            CustomerView = customerView;
            CustomerView.Scene = scene;

            // ForegroundSounds mirrors scene.Sounds with one SoundLocationVm per sound and
            // disposes each view model when its sound leaves the scene. The same list is handed to
            // the SceneLocationVm factory.
            SceneLocation = sceneLocationVmFactory(this.scene, ForegroundSounds = this.scene.Sounds.CreateDerivedCollection(s => soundLocationVmFactory(s), s => s.Dispose()));
            // A second derived list over SceneLocation.Sounds. It is used here for its ItemChanged
            // stream, which feeds SoundVmsChanged.
            soundsDerivedList = SceneLocation.Sounds.CreateDerivedCollection(x => x);
            soundsDerivedList.ItemChanged.SubscribeOnUi(SoundVmsChanged);

            DuplicateCommand = new RelayCommand<SoundLocationVm>(OnDuplicateCommand);
            RemoveCommand = new RelayCommand<SoundLocationVm>(OnRemoveCommand);


            // Only SceneListenerDirectedUp is observed, and ObserveOnDispatcher delivers each
            // change on the UI thread.
            this.hcpSettingsChanged = settings.HcpData.ObservableForProperty(x => x.SceneListenerDirectedUp).ObserveOnDispatcher().Subscribe(OnListenerDirectionChanged);

            // Any change notification from the scene, not only one about its background, re-raises
            // the three background properties.
            backgroundChanged = this.scene.Changed.ObserveOnDispatcher()
                                       .Subscribe(OnBackgroundChanged);

            DropCommand = new RelayCommand<DraggedSoundAdapter>(DropAction);
            DragOverCommand = new RelayCommand<DraggedSoundAdapter>(DragOverAction);
        }

        private void OnFavoritesChanged(NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged(nameof(IsFavorite));
        }

        private void OnListenerDirectionChanged(IObservedChange<ObservableHcpData, bool> x)
        {
            this.RaisePropertyChanged(nameof(ListenerDirectedUp));
        }

        private void OnBackgroundChanged(IReactivePropertyChangedEventArgs<IReactiveObject> a)
        {
            this.RaisePropertyChanged(nameof(this.SelectedBackgroundSound));
            this.RaisePropertyChanged(nameof(this.BackgroundSoundVolume));
            this.RaisePropertyChanged(nameof(this.BackgroundSoundIsMuted));
        }

        public ICommand ResetSceneCommand
        {
            get { return resetSceneCommand; }
        }

        public ICommand SaveSceneCommand
        {
            get { return saveSceneCommand; }
        }

        public bool IsFavorite
        {
            get
            {
                return settings.IsFavorite(scene);
            }
            // Writes straight to the settings manager and logs the user action. It raises the
            // notification on every set, even when the value was already in effect.
            set
            {
                if (value)
                {
                    settings.MarkAsFavourite(scene);
                    Log.TraceUser(userInfo.UserId, "Editor action", "Add to favorites", "UserActivity");
                }
                else
                {
                    settings.RemoveFromFavourites(scene);
                    Log.TraceUser(userInfo.UserId, "Editor action", "Remove from favorites", "UserActivity");
                }

                this.RaisePropertyChanged();
            }
        }

        public bool IsDirty
        {
            get { return scene.IsDirty; }
        }

        /// <summary>
        /// True for any scene whose id is already stored in the repository. It is re-raised only at
        /// the end of SaveScene.
        /// </summary>
        public bool IsSaved
        {
            get { return repository.Scenes.Contains(scene.Id); }
        }

        public bool IsPreset
        {
            get { return scene.IsPreset; }
        }

        public bool IsFirst
        {
            get { return isFirst; }
            set { this.RaiseAndSetIfChanged(ref isFirst, value); }
        }

        public bool IsSaveWarningConfirmed
        {
            get { return isSaveWarningConfirmed; }
            set
            {
                if (isSaveWarningConfirmed != value)
                {
                    isSaveWarningConfirmed = value;
                    this.RaisePropertyChanged(nameof(IsSaveWarningConfirmed));
                    this.RaisePropertyChanged(nameof(ShowSaveWarning));
                }
            }
        }

        public ObservableScene Scene
        {
            get { return scene; }
        }

        public SceneLocationVm SceneLocation { get; }

        public bool ListenerDirectedUp
        {
            get { return settings.HcpData.SceneListenerDirectedUp; }
        }

        /// <summary>
        /// Example: an unmodified preset gives false. Editing it makes IsDirty true, so the warning
        /// shows. SaveScene(true) sets IsSaveWarningConfirmed, which hides the warning until a
        /// successful save resets the flag.
        /// </summary>
        public bool ShowSaveWarning
        {
            get { return scene.IsPreset && scene.IsDirty && !IsSaveWarningConfirmed; }
        }

        public IReactiveDerivedList<SoundLocationVm> ForegroundSounds { get; }

        public bool IsLibraryVisible
        {
            get
            {
                return isLibraryVisible;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isLibraryVisible, value);
                // The library and the sound list are mutually exclusive: showing one hides the
                // other. The hidden one's field is cleared and a change notification is raised.
                if (value && isSoundListVisible)
                {
                    isSoundListVisible = false;
                    this.RaisePropertyChanged(nameof(IsSoundListVisible));
                }
            }
        }

        public bool IsSoundListVisible
        {
            get
            {
                return isSoundListVisible;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isSoundListVisible, value);
                if (value && isLibraryVisible)
                {
                    isLibraryVisible = false;
                    this.RaisePropertyChanged(nameof(IsLibraryVisible));
                }
            }
        }
        public SoundLocationVm SelectedForegroundSound
        {
            get { return selectedForegroundSound; }
            set { this.RaiseAndSetIfChanged(ref selectedForegroundSound, value); }
        }

        public bool IndicateNotSelectedBackground
        {
            get { return indicateNotSelectedBackground; }
            set { this.RaiseAndSetIfChanged(ref indicateNotSelectedBackground, value); }
        }

        public BackgroundSelectorVm SelectedBackgroundSound
        {
            get
            {
                // Matches on the underlying background object, not on the selector instance. A
                // scene with no background, or with one not listed from the repository, maps to
                // NullSound.
                return AvailableBackgroundSounds.FirstOrDefault(b => b.Background == scene.Background?.Background) ?? NullSound;
            }

            set
            {
                // Choosing the entry that already matches does nothing: no notification and no log
                // entry.
                if (value.Background == scene.Background?.Background)
                {
                    return;
                }
                var background = value.Background;
                ObservableBackgroundInScene theBackground = null;
                // The new background is built with 0.5, but the previous background's volume and
                // mute state carry over when there was one. For example, switching away from a
                // background at 0.8 and muted gives the new one 0.8 and muted. Choosing an entry
                // without a background sets the scene's background to null, and that drops these
                // settings.
                if (background != null)
                {
                    theBackground = new ObservableBackgroundInScene(background, 0.5);
                    theBackground.Volume = scene.Background?.Volume ?? theBackground.Volume;
                    theBackground.IsMuted = scene.Background?.IsMuted ?? theBackground.IsMuted;
                }

                scene.Background = theBackground;
               
                this.RaisePropertyChanged(nameof(this.SelectedBackgroundSound));
                this.RaisePropertyChanged(nameof(this.BackgroundSoundIsMuted));
                this.RaisePropertyChanged(nameof(this.BackgroundSoundVolume));
                Log.TraceUser(userInfo.UserId, "Background changed", scene.Background?.Title.InvariantValue);
            }
        }

        public double BackgroundSoundVolume
        {
            // With no background the getter reports 0 and the setter ignores the value, so a
            // slider bound here has no effect until a background is chosen.
            get { return scene.Background?.Volume ?? 0; }

            set
            {
                if (scene.Background != null)
                {
                    scene.Background.Volume = value;
                    this.RaisePropertyChanged(nameof(this.BackgroundSoundVolume));
                }
            }
        }

        public bool BackgroundSoundIsMuted
        {
            get { return scene.Background?.IsMuted ?? false; }

            set
            {
                // Only a real change is written and announced, whereas BackgroundSoundVolume
                // raises on every set while a background exists.
                if (scene.Background != null && scene.Background.IsMuted != value)
                {
                    scene.Background.IsMuted = value;
                    this.RaisePropertyChanged(nameof(this.BackgroundSoundIsMuted));
                }
            }
        }

        public IEnumerable<BackgroundSelectorVm> AvailableBackgroundSounds
        {
            get
            {
                // NullSound comes first, then one selector per repository background made by
                // bgSoundFactory. ToList materialises the sequence, so every call returns the same
                // selector instances, and the SelectedBackgroundSound getter hands back one of
                // those instances.
                return backgrounds ?? (backgrounds = new[]
                                            {
                                                NullSound
                                            }.Concat(repository.Backgrounds.GetAll()
                                                               .Select(b => bgSoundFactory(b)))
                                             .ToList());
            }
        }

        public Guid Id
        {
            get { return scene?.Id ?? Guid.Empty; }
        }

        public IEditableLocalized<string> Title
        {
            get { return scene?.Title; }
        }

        public ILocalized<string> ToolTip
        {
            get
            {
                // A dirty scene gets its title followed by the localized advanced-mode suffix,
                // wrapped as a constant localized value. A clean scene returns the editable title
                // itself.
                if (scene != null && scene.IsDirty)
                {
                    return $"{scene.Title.Value} {ScenesResources.Current.AdvancedModeSceneTabToolTip.Value}".ToConstantLocalized();
                }

                return scene?.Title;
            }
        }

        public ILocalized<Uri> ThumbnailResourceUri
        {
            get { return scene?.Picture?.ThumbnailResourceUri; }
        }

        public bool MovementStarted
        {
            get { return movementStarted; }
        }

        /// <summary>
        /// Subscribes to PropertyChanged so IsDirty changes refresh the save state, then points the
        /// customer view at this scene, loads the scene into the player and starts beaming. Each
        /// call adds another handler, so every call needs a matching OnClose.
        /// </summary>
        public void OnOpen()
        {
            scene.PropertyChanged += OnScenePropertyChanged;
            CustomerView.Scene = scene;
            player.LoadScene(scene, true);
            CustomerView.StartBeaming();
        }

        /// <summary>
        /// Reverses OnOpen, except that the scene stays loaded in the player.
        /// </summary>
        public void OnClose()
        {
            scene.PropertyChanged -= OnScenePropertyChanged;
            CustomerView.StopBeaming();
            CustomerView.Scene = null;
        }

        public void Detach()
        {
            CustomerView.StopBeaming();
            // Unloads only when the player still holds this scene, so detaching leaves alone a
            // scene that something else has loaded since.
            if (scene == player.CurrentScene)
            {
                player.LoadScene(null, true);
            }
        }

        /// <summary>
        /// Releases the stored subscriptions, both derived lists, the scene location view model and
        /// the customer view.
        /// </summary>
        public void Dispose()
        {
            favoritesChanged.Dispose();
            SceneLocation?.Dispose();
            ForegroundSounds.Dispose();
            soundsDerivedList.Dispose();
            hcpSettingsChanged.Dispose();
            backgroundChanged.Dispose();
            CustomerView.Dispose();
        }

        /// <summary>
        /// Cancelling the dialog returns false and leaves the scene as it was. On OK, the dialog
        /// parameters are copied to the scene, the scene is stored and recorded in settings, the
        /// dirty flag and warning confirmation are cleared, and dirty-dependent state is
        /// re-announced.
        /// </summary>
        public async Task<bool> SaveScene(bool withWarning = false)
        {
            // Marks the preset warning as acknowledged before the dialog opens; the mark stays if
            // the dialog is then cancelled.
            if (withWarning)
            {
                IsSaveWarningConfirmed = true;
                this.RaisePropertyChanged(nameof(ShowSaveWarning));
            }

            var config = new SaveSceneDialogSceneParametersVm(scene, repository);
            using (var dialog = new SaveSceneDialogVm(config, pictures))
            {
                DialogResult result = await dialogs.ShowDialog(dialog).ConfigureAwait(true);
                if (result != DialogResult.OK)
                {
                    return false;
                }

                // Parameters are copied only after OK, while the dialog is still undisposed.
                config.CopyParametersToScene();
            }

            Log.Debug(nameof(SaveScene), $"Saving scene '{scene.Id}', '{scene.Title}");
            // Store runs before ResetIsDirty, so the scene turns clean only after it has been
            // written.
            repository.Scenes.Store(scene);
            settings.UpdateSceneSave(scene);
            scene.ResetIsDirty();
            IsSaveWarningConfirmed = false;
            InvalidateEverythingRelatedToSceneIsDirty();
            this.RaisePropertyChanged(nameof(IsSaved));
            return true;
        }

        public void Activate(bool forcePlay)
        {
            var autoplay = repository.HcpData.AutoplayScenes;
            // Plays only when the scene CanPlay, and then only if autoplay is enabled or the
            // caller forces it. For example, with autoplay off and forcePlay false, the player is
            // left untouched.
            if (scene.CanPlay && (autoplay || forcePlay))
            {
                player.PlayScene(Scene, true);
            }
        }

        public void Reload()
        {
            // A scene that was never stored has nothing to reload from, so the call does nothing
            // for it.
            if (repository.Scenes.Contains(Id))
            {
                repository.Scenes.ReloadFromRepository(Id, true);
            }
        }

        /// <summary>
        /// Once the user confirms, a stored scene is reloaded from the repository and a never-saved
        /// one is reset to its new state. In both cases the dirty flag is cleared and dependent
        /// properties and commands are refreshed. Cancelling returns false with no change.
        /// </summary>
        private async Task<bool> ResetScene()
        {
            var dialog = new ResetSceneDialogVm(scene.Title);
            DialogResult result = await dialogs.ShowDialog(dialog).ConfigureAwait(true);
            if (result != DialogResult.OK)
            {
                return false;
            }

            Log.Debug(nameof(ResetScene), $"Resetting scene '{scene.Id}', '{scene.Title}");
            if (repository.Scenes.Contains(scene.Id))
            {
                repository.Scenes.ReloadFromRepository(scene.Id, true);
            }
            else
            {
                scene.ResetNew();
            }

            scene.ResetIsDirty();
            InvalidateEverythingRelatedToSceneIsDirty();
            Log.TraceUser(userInfo.UserId, "Editor action", "Scene reset", "UserActivity");
            return true;
        }

        private void DropAction(DraggedSoundAdapter soundAdapter)
        {
            // A drop removes the dragged sound from the scene only when the drag carried a sound
            // from this scene; any other drop does nothing.
            if (soundAdapter.DraggedSoundInScene != null)
            {
                SceneLocation.RemoveSound(soundAdapter.DraggedSoundInScene);
            }
        }

        private void DragOverAction(DraggedSoundAdapter soundAdapter)
        {
            // Only sounds already in the scene may be dropped here, as a move; anything else is
            // refused.
            soundAdapter.DragResult = soundAdapter.DraggedSoundInScene != null ? DragResult.Move : DragResult.None;
        }

        private bool CanSaveScene()
        {
            return IsDirty;
        }

        private void OnScenePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(scene.IsDirty))
            {
                InvalidateEverythingRelatedToSceneIsDirty();
            }
        }

        /// <summary>
        /// Title and ToolTip are included because the tooltip text depends on IsDirty. Both
        /// commands use CanSaveScene, so each is re-queried explicitly, and CommandManager covers
        /// bindings that rely on WPF's requery.
        /// </summary>
        private void InvalidateEverythingRelatedToSceneIsDirty()
        {
            this.RaisePropertyChanged(nameof(IsDirty));
            this.RaisePropertyChanged(nameof(ShowSaveWarning));
            this.RaisePropertyChanged(nameof(Title));
            this.RaisePropertyChanged(nameof(ToolTip));
            resetSceneCommand.RaiseCanExecuteChanged();
            saveSceneCommand.RaiseCanExecuteChanged();
            CommandManager.InvalidateRequerySuggested();
        }

        private void SoundVmsChanged(IReactivePropertyChangedEventArgs<IReactiveObject> reactivePropertyChangedEventArgs)
        {
            // A movement change recomputes MovementStarted from the selected sound only, not from
            // the sound that raised the event.
            if (reactivePropertyChangedEventArgs.PropertyName == nameof(SoundLocationVm.IsMovementDefined))
            {
                movementStarted = SelectedForegroundSound?.IsMovementDefined ?? false;
                this.RaisePropertyChanged(nameof(this.MovementStarted));
            }

            // Any selection change resets MovementStarted to false and opens the sound list, and
            // the IsSoundListVisible setter then hides the library.
            if (reactivePropertyChangedEventArgs.PropertyName == nameof(SoundLocationVm.IsSelected))
            {
                movementStarted = false;
                this.RaisePropertyChanged(nameof(this.MovementStarted));
                IsSoundListVisible = true;
            }
        }

        private void OnDuplicateCommand(SoundLocationVm sound)
        {
            // Stops playback, then builds a copy that keeps the source sound and volume. The copy
            // is placed at the slot GetFirstFreeSlot picks from the current starting coordinates
            // and is handed to the scene logic to add.
            player.StopSound();
            var soundInScene = new ObservableSoundInScene(sound.Sound.Sound, 0.5, 0, 0)
                                      {
                                          StartingCoordinates = SceneLocationVm.GetFirstFreeSlot(scene.Sounds.Select(s => new NormalCartesianCoordinates2D(s.StartingCoordinates))), Volume = sound.Sound.Volume
                                      };
            logic.TryAddSoundToScene(scene, soundInScene);
        }

        private void OnRemoveCommand(SoundLocationVm sound)
        {
            // Playback is stopped before the sound is removed through the scene location view
            // model.
            player.StopSound();
            SceneLocation.RemoveSound(sound.Sound);
        }
    }
}
