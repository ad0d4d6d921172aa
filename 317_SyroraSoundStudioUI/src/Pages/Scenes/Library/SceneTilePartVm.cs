/*
 * View model for one scene tile in the library. It derives a Normal, Paused or Playing state from
 * the scene and the player's current scene, and offers playback, edit, delete and favourite
 * actions. Delete and unfavourite don't finish at once: each hands a caller-supplied callback an
 * observable that yields this tile after a 6 second delay unless undo fires first.
 * CompletePendingActions makes that observable yield immediately instead. One BehaviorSubject
 * tracks whether an undo is open, and it drives IsUndoable, the undo command and whether delete is
 * allowed.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Helpers;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;
using Syrora.SoundStudio.Contracts;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Library
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class SceneTilePartVm : ViewModel, IDisposable, ISceneTilePartVm
    {
        private static readonly Logger<SceneTilePartVm> Logger = new NLogLogger<SceneTilePartVm>();

        /// <summary>
        /// Takes only the per-tile arguments: the scene plus the two callbacks that receive pending
        /// delete and unfavourite observables.
        /// </summary>
        public delegate SceneTilePartVm Factory(ObservableScene scene, Action<IObservable<SceneTilePartVm>> doDelete,
                                                Action<IObservable<SceneTilePartVm>> removeFromFavourites);

        public static readonly Duration FadeDelay = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan FadeTime = FadeDelay.TimeSpan;
        public static readonly Duration ScaleDelay = TimeSpan.FromSeconds(1);

        private readonly CompositeDisposable disposable = new CompositeDisposable();
        private readonly IHcpSettingsManager settings;
        /// <summary>
        /// Each pending pipeline is combined with this subject through Amb, so whichever source
        /// produces a notification first wins.
        /// </summary>
        private readonly Subject<SceneTilePartVm> delayedActionsShortcut = new Subject<SceneTilePartVm>();
        private readonly IPlayerRemoteControl player;
        private readonly INavigationService navigation;
        private readonly IEditedScenesManager editedSceneManager;
        private readonly IUserTrackingInfo userInfo;
        private readonly RelayCommand playbackToggleCommand;
        private readonly ObservableAsPropertyHelper<SceneTileState> statePropertyHelper;
        private readonly RelayCommand editSceneCommand;
        /// <summary>
        /// 5 s fade plus 1 s scale gives 6 s before a delete or unfavourite takes effect.
        /// </summary>
        private readonly TimeSpan removalDelay = (FadeDelay + ScaleDelay).TimeSpan;
        private readonly ObservableAsPropertyHelper<bool> isUndoable;
        private bool isDisposed;
        private bool isRemoving;

        public SceneTilePartVm(
            ObservableScene scene,
            IHcpSettingsManager settings,
            IPlayerRemoteControl player,
            INavigationService navigation,
            IEditedScenesManager editedSceneManager,
            IScenePicturesLogic scenePicturesLogic,
            Action<IObservable<SceneTilePartVm>> doDelete,
            Action<IObservable<SceneTilePartVm>> removeFromFavourites,
            IUserTrackingInfo userInfo)
        {
            Scene = scene;
            this.settings = settings;
            this.player = player;
            this.navigation = navigation;
            this.editedSceneManager = editedSceneManager;
            this.userInfo = userInfo;
            playbackToggleCommand = new RelayCommand(OnPlaybackToggle);
            editSceneCommand = new RelayCommand(OnEditScene);
            var undoableSubject = new BehaviorSubject<bool>(false);
            // Delete is allowed only for non-preset scenes while no undo is open; for example a
            // user scene with an open undo gives true && !true, which is false.
            DeleteSceneCommand = Observable.CombineLatest(Observable.Return(!scene.IsPreset), undoableSubject, (isUser, isUndoing) => isUser && !isUndoing).ToCommand();
            disposable.Add(DeleteSceneCommand.Subscribe(s =>
            {
                // When the callback subscribes, the tile is marked removing and undo opens right
                // away. After 6 s it emits this tile and clears IsRemoving. If undo fires first,
                // TakeUntil completes it empty. If CompletePendingActions comes first, the tile is
                // emitted at once and IsRemoving stays true.
                doDelete(Observable.Return(this).Do(_ =>
                {
                    IsRemoving = true;
                    undoableSubject.OnNext(true);
                }).Delay(removalDelay)
                  .TakeUntil(DoUndoCommand)
                  .Do(_ => IsRemoving = false)
                  .Amb(delayedActionsShortcut));
            }));

            // Undo can execute only while the shared subject holds true.
            DoUndoCommand = ReactiveCommand<object>.Create(undoableSubject);
            DoUndoCommand.Subscribe(_ =>
            {
                var wasRemoving = IsRemoving;
                IsRemoving = false;
                undoableSubject.OnNext(false);
                // Undoing an unfavourite re-marks the scene as favourite; undoing a delete leaves
                // the favourites as they are.
                if (!wasRemoving)
                {
                    IsFavorite = true;
                }
            });
            // Fires only when IsFavorite raises a change to false, and the setter has already
            // removed the favourite from settings by then. The pipeline only delays the caller's
            // reaction and never sets IsRemoving.
            this.ObservableForProperty(vm => vm.IsFavorite)
                .Where(c => !c.Value)
                .Subscribe(_ => removeFromFavourites(Observable.Return(this).Do(__ => undoableSubject.OnNext(true))
                  .Delay(removalDelay)
                  .TakeUntil(DoUndoCommand)
                  .Amb(delayedActionsShortcut)));

            // Starts false because the BehaviorSubject was seeded with false.
            isUndoable = undoableSubject.ToProperty(this, x => x.IsUndoable);
            DeleteSceneCommand.IsExecuting.Subscribe(StartDeleting);
            // Scenes are matched by Id. A different or missing current scene gives Normal, this
            // scene not playing gives Paused, and this scene playing gives Playing.
            this.WhenAnyValue(vm => vm.Scene.IsPlaying, vm => vm.player.CurrentScene)
                      .Select(values =>
                      {
                          if (scene.Id != values.Item2?.Id)
                          {
                              return SceneTileState.Normal;
                          }

                          if (!values.Item1)
                          {
                              return SceneTileState.Paused;
                          }

                          return SceneTileState.Playing;
                      })
                      .ToProperty(this, vm => vm.State, out statePropertyHelper, SceneTileState.Normal)
                      .AddToComposite(disposable);
            ImageSource = scenePicturesLogic.GetImageSourceFromPictureUri(Scene.Picture?.ThumbnailResourceUri);
        }

        public ObservableScene Scene { get; }
        public ILocalized<System.Windows.Media.ImageSource> ImageSource { get; }
        public System.Windows.Input.ICommand PlaybackToggleCommand
        {
            get { return playbackToggleCommand; }
        }
        public System.Windows.Input.ICommand EditSceneCommand
        {
            get { return editSceneCommand; }
        }
        public IReactiveCommand<object> DeleteSceneCommand { get; }
        public IReactiveCommand<object> DoUndoCommand { get; }

        public SceneTileState State
        {
            get { return statePropertyHelper.Value; }
        }

        public ILocalized<string> Title => Scene.Title;

        /// <summary>
        /// The getter reads settings on each call. The setter writes to settings and logs on every
        /// set, but raises a change only when the value flips, so clearing an already cleared
        /// favourite starts no unfavourite pipeline.
        /// </summary>
        public bool IsFavorite
        {
            get { return settings.IsFavorite(Scene); }
            set
            {
                var oldValue = IsFavorite;
                if (value)
                {
                    settings.MarkAsFavourite(Scene);
                    Logger.TraceUser(userInfo.UserId, "Tile action", "Add to favorites", "UserActivity");
                }
                else
                {
                    settings.RemoveFromFavourites(Scene);
                    Logger.TraceUser(userInfo.UserId, "Tile action", "Remove from favorites", "UserActivity");
                }

                if (oldValue != value)
                {
                    this.RaisePropertyChanged(nameof(IsFavorite));
                }
            }
        }

        public bool IsRemoving
        {
            get { return isRemoving; }
            set { this.RaiseAndSetIfChanged(ref isRemoving, value); }
        }

        public ILocalized<string> WasRemovedMessage => ScenesResources.Current.ExpressModeSceneWasDeleted;
        public ILocalized<string> UndoRemovalButtonText => ScenesResources.Current.ExpressModeUndoDelete;

        public bool IsUndoable
        {
            get { return isUndoable.Value; }
        }

        /// <summary>
        /// Releases every pending pipeline that hasn't produced a notification yet, so the
        /// callbacks see the tile now instead of after the delay.
        /// </summary>
        public void CompletePendingActions()
        {
            delayedActionsShortcut.OnNext(this);
        }

        /// <summary>
        /// Repeated calls do nothing. Pending actions are flushed before the subject is disposed so
        /// that subscribers still receive the tile.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            CompletePendingActions();
            delayedActionsShortcut.Dispose();
            statePropertyHelper.Dispose();
            disposable.Dispose();
        }

        private void OnPlaybackToggle()
        {
            // Normal and Paused both activate and play the scene through the edited-scenes
            // manager, while Playing pauses the player.
            switch (State)
            {
                case SceneTileState.Normal:
                    editedSceneManager.Edit(Scene, SceneEditOptions.Activate | SceneEditOptions.Play);
                    break;
                case SceneTileState.Paused:
                    editedSceneManager.Edit(Scene, SceneEditOptions.Activate | SceneEditOptions.Play);
                    break;
                case SceneTileState.Playing:
                    player.PauseScene(true);
                    break;
                default:
                    Logger.TraceUser(userInfo.UserId, "Tile action", $"Playback toggle: {State == SceneTileState.Playing}", "UserActivity");
                    break;
            }
        }

        /// <summary>
        /// Activates the scene for editing, then navigates to the scenes page and switches it to
        /// editor mode only if navigation succeeded.
        /// </summary>
        private async void OnEditScene()
        {
            editedSceneManager.Edit(Scene, SceneEditOptions.Activate);
            var result = await navigation.NavigateToPage<ScenesPageVm>();
            if (result.Succeded)
            {
                ((ScenesPageVm)result.NewViewModel).IsEditor = true;
            }
        }

        /// <summary>
        /// The argument is the delete command's IsExecuting value. While it is true, a scene that
        /// is the player's current one (checked by reference) is unloaded by loading null.
        /// </summary>
        private void StartDeleting(bool arg)
        {
            Scene.IsBeingDeleted = arg;
            if (arg && ReferenceEquals(player.CurrentScene, Scene))
            {
                player.LoadScene(null, informGenie: true);
            }
        }
    }
}
