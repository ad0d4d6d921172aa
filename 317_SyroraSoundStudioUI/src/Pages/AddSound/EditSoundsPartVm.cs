/*
 * Backs the page part that lists the user's own imported sounds and lets the user play, rename,
 * delete and restore them. OnOpen subscribes to the player's playing state and reloads the custom
 * sounds from the sound service. OnClose stops playback, drops that subscription and only then
 * deletes, through the sound service, every item still flagged as deleted. OnOpen and OnClose must
 * alternate, and each throws if called out of turn. Every change to the list ends in SortSounds,
 * which replaces UserSounds with a newly sorted list so that bindings see a new reference.
 */
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Logic;
using Syrora.SoundStudio.UI.Pages.Scenes;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Pages.AddSound
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class EditSoundsPartVm : LifetimeAwareViewModel, IDisposable
    {
        private readonly IDispatcher dispatcher;
        private readonly ISoundService soundService;
        private readonly IAddSoundDialogFactory dialogs;
        private readonly IEditedScenesManager scenesManager;
        private readonly ISceneLogic sceneLogic;
        private readonly INavigationService navigation;
        private readonly ICurrentCultureManager currentCultureManager;
        private readonly IPlayerRemoteControl player;
        /// <summary>
        /// Non-null exactly between OnOpen and OnClose; both methods check it to enforce that
        /// pairing.
        /// </summary>
        private IDisposable playerSubscriber;
        /// <summary>
        /// Never reordered in place: SortSounds swaps in a new sorted list each time.
        /// </summary>
        private List<UserSoundVm> userSounds;
        private SoundSortingMode sortingMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditSoundsPartVm"/> class.
        /// </summary>
        public EditSoundsPartVm(IDispatcher dispatcher, ISoundService soundService, ISceneLogic sceneLogic,
            IAddSoundDialogFactory dialogs, IEditedScenesManager scenesManager, INavigationService navigation,
            ICurrentCultureManager currentCultureManager, IPlayerRemoteControl player)
        {
            this.dispatcher = dispatcher;
            this.soundService = soundService;
            this.dialogs = dialogs;
            this.scenesManager = scenesManager;
            this.sceneLogic = sceneLogic;
            this.navigation = navigation;
            this.currentCultureManager = currentCultureManager;
            this.player = player;

            // Each command can always execute and receives the list item as its parameter, which
            // the handler casts to UserSoundVm.
            UserSoundEditCommand = ReactiveCommand<Unit>.CreateAsyncTask(Observable.Return(true), OnUserSoundEditCommand);
            UserSoundDeleteCommand = ReactiveCommand<Unit>.CreateAsyncTask(Observable.Return(true), OnUserSoundDeleteCommand);
            UserSoundEditAcceptCommand = ReactiveCommand<Unit>.CreateAsyncTask(Observable.Return(true), OnUserSoundEditAcceptCommand);
            UserSoundEditCancelCommand = ReactiveCommand<Unit>.CreateAsyncTask(Observable.Return(true), OnUserSoundEditCancelCommand);
            UserSoundDeleteRestoreCommand = ReactiveCommand<Unit>.CreateAsyncTask(Observable.Return(true), OnUserSoundDeleteRestoreCommand);
            UserSoundPlaybackToggleCommand = ReactiveCommand<Unit>.CreateAsyncTask(Observable.Return(true), OnUserSoundPlaybackToggleCommand);
            userSounds = new List<UserSoundVm>();
        }

        /// <summary>
        /// Gets or sets the sound sorting mode.
        /// </summary>
        public SoundSortingMode SortingMode
        {
            get { return sortingMode; }
            set
            {
                // Assigning the current mode again neither raises a change nor re-sorts.
                if (value != sortingMode)
                {
                    sortingMode = value;
                    this.RaisePropertyChanged(nameof(SortingMode));
                    // Sorting after the notification makes the list follow the new mode right
                    // away.
                    SortSounds();
                }
            }
        }

        /// <summary>
        /// Gets the pause and play command.
        /// </summary>
        public ReactiveCommand<Unit> UserSoundPlaybackToggleCommand { get; }

        /// <summary>
        /// Gets the edit menu item command.
        /// </summary>
        public ReactiveCommand<Unit> UserSoundEditCommand { get; }

        /// <summary>
        /// Gets the delete menu item command.
        /// </summary>
        public ReactiveCommand<Unit> UserSoundDeleteCommand { get; }

        /// <summary>
        /// Gets the edit item accept command.
        /// </summary>
        public ReactiveCommand<Unit> UserSoundEditAcceptCommand { get; }

        /// <summary>
        /// Gets the edit item cancel command.
        /// </summary>
        public ReactiveCommand<Unit> UserSoundEditCancelCommand { get; }

        /// <summary>
        /// Gets the undo delete command.
        /// </summary>
        public ReactiveCommand<Unit> UserSoundDeleteRestoreCommand { get; }

        /// <summary>
        /// Gets sorted sound list.
        /// </summary>
        public List<UserSoundVm> UserSounds
        {
            get { return userSounds; }
            // RaiseAndSetIfChanged compares references, so each SortSounds assignment notifies,
            // while in-place Clear, Add or Insert on the list notify nothing until the next sort.
            set { this.RaiseAndSetIfChanged(ref userSounds, value); }
        }

        /// <inheritdoc />
        public override void OnOpen()
        {
            base.OnOpen();

            // A second OnOpen without an OnClose would replace a live subscription, so it throws
            // instead.
            if (playerSubscriber != null)
            {
                throw new Exception("INTERNAL ERROR: Cannot assign to playerSubscriber when something not disposed is there!");
            }
            // Player changes are moved to the main thread scheduler before they reach
            // OnCurrentSoundPlayingChanged.
            playerSubscriber = player
                .ObservableForProperty(p => p.CurrentSoundPlaying)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnCurrentSoundPlayingChanged);

            // The list is rebuilt in place from the custom sounds, and the SortSounds call below
            // publishes it.
            UserSounds.Clear();
            foreach (var sound in soundService.GetAllCustom())
            {
                UserSounds.Add(new UserSoundVm(sound));
            }

            SortSounds();
        }

        /// <inheritdoc />
        public override void OnClose()
        {
            base.OnClose();

            // OnClose needs a prior OnOpen, because it releases the subscription created there.
            if (playerSubscriber == null)
            {
                throw new Exception("INTERNAL ERROR: Trying to dispose playerSubscriber in OnClose when OnOpen was not called.");
            }
            // SingleOrDefault expects at most one playing item, which CurrentSoundPlayingChanged
            // keeps by clearing every flag before it sets one; two playing items would throw.
            var sound = UserSounds.SingleOrDefault(s => s.IsPlaying);
            if (sound != null)
            {
                sound.IsPlaying = false;
                player.StopSound();
            }
            // Nulling the field lets the next OnOpen pass its guard.
            playerSubscriber.Dispose();
            playerSubscriber = null;

            // Deletion is deferred: SetAsDeleted only flags an item, which stays in the list until
            // this loop deletes each flagged sound.
            var soundsToDelete = UserSounds.Where(x => x.IsDeleted);
            foreach (var soundItem in soundsToDelete)
            {
                soundService.DeleteSound(soundItem.Sound);
            }
        }

        /// <summary>
        /// Adds newly imported sounds and ignores a null sequence.
        /// </summary>
        public void AddSounds(IEnumerable<ObservableSound> sounds)
        {
            if (sounds == null)
                return;

            foreach (var sound in sounds)
            {
                // Inserting at index 0 reverses the input order, so A then B ends up as B, A.
                // OrderBy is stable, so items with equal keys keep that order after sorting.
                // IsFadeIn is set only on these new items.
                UserSounds.Insert(0, new UserSoundVm(sound) { IsFadeIn = true });
            }
            SortSounds();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The action performed when editing an item
        /// </summary>
        private async Task OnUserSoundEditCommand(object item)
        {
            var soundItem = (UserSoundVm)item;
            // Every item still in edit mode is cancelled first, so only one item is edited at a
            // time. The continuation then switches this item to editing, even if it was one of
            // those just cancelled.
            await Task.WhenAll(UserSounds.Where(x => x.State == UserSoundState.Editing)
                 .Select(OnUserSoundEditCancelCommand)
            ).ContinueWith(_ =>
            {
                soundItem.SetAsEdition();
            });
        }

        /// <summary>
        /// The action performed when pausing or playing an item from the playlist.
        /// </summary>
        private async Task OnUserSoundPlaybackToggleCommand(object item)
        {
            // Runs on the thread pool; the player's playing-state notification later updates the
            // IsPlaying flags.
            await Task.Run(() =>
            {
                var soundItem = (UserSoundVm)item;
                // A playing item is stopped. A stopped item starts playing unless it is flagged as
                // deleted, so deleted items stay silent.
                if (soundItem.IsPlaying)
                {
                    player.StopSound();
                }
                else
                {
                    if (!soundItem.IsDeleted)
                    {
                        var observableSoundInScene = new ObservableSoundInScene(soundItem.Sound);
                        player.PlaySound(observableSoundInScene);
                    }
                }
            });
        }

        /// <summary>
        /// The action performed when deleting an item from the list.
        /// </summary>
        private async Task OnUserSoundDeleteCommand(object item)
        {
            var soundItem = (UserSoundVm)item;

            // Lists the scenes that use this sound's Id.
            var scenes = sceneLogic.GetScenesUsedBySound(soundItem.Id).ToList();

            // A sound still used by scenes is not deleted here. If the user confirms the dialog,
            // each scene is opened for editing and the scenes page is shown in editor mode;
            // otherwise the item is only flagged.
            if (scenes.Any())
            {
                var result = await dialogs.ShowDeleteSoundDialog(scenes);
                // Any dialog result other than OK leaves everything unchanged.
                if (result != DialogResult.OK)
                    return;

                scenes.ForEach(x => scenesManager.Edit(x, SceneEditOptions.Activate));

                var navResult = await navigation.NavigateToPage<ScenesPageVm>();
                // Navigation can return no new view model, so editor mode is set only when one
                // exists.
                if (navResult.NewViewModel != null)
                {
                    ((ScenesPageVm)navResult.NewViewModel).IsEditor = true;
                }
            }
            else
            {
                // Stop playing it if it is playing
                if (soundItem.IsPlaying)
                {
                    player.StopSound();
                }
                // Flags the item only; OnClose performs the actual deletion.
                soundItem.SetAsDeleted();
            }
        }

        /// <summary>
        /// The Action performed when accepting the changes made to a title.
        /// </summary>
        private async Task OnUserSoundEditAcceptCommand(object item)
        {
            await Task.Run(() =>
            {
                UserSoundVm soundItem = (UserSoundVm)item;

                var isDuplicatedTitle = soundService.IsTitleDuplicated(soundItem.Sound.Id, soundItem.Title);

                // IsDuplicated is set in both cases, so an earlier duplicate flag clears once the
                // title is unique. On a duplicate the item stays in edit mode and nothing is
                // saved.
                soundItem.IsDuplicated = isDuplicatedTitle;
                if (!isDuplicatedTitle)
                {
                    // Leaves edit mode, applies the edited title, stores it, and re-sorts because
                    // a new title can move the item when sorting by name.
                    soundItem.SetAsDefault();
                    soundItem.ApplyChanges();
                    soundService.UpdateSound(soundItem.Sound);
                    SortSounds();
                }
            });
        }

        /// <summary>
        /// The Action performed when cancelling the edit action of a title.
        /// </summary>
        private async Task OnUserSoundEditCancelCommand(object item)
        {
            await Task.Run(() =>
            {
                UserSoundVm soundItem = (UserSoundVm)item;
                // Leaves edit mode and reverts the edited values.
                soundItem.SetAsDefault();
                soundItem.CancelChanges();
            });
        }

        /// <summary>
        /// The Action performed when re-adding an element that was deleted.
        /// </summary>
        private async Task OnUserSoundDeleteRestoreCommand(object item)
        {
            await Task.Run(() =>
            {
                ((UserSoundVm)item).SetAsDefault();
            });
        }

        /// <summary>
        /// Always builds a new list. Name sorting is case-insensitive in the current UI culture,
        /// Date sorting puts the newest first, and any other mode throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void SortSounds()
        {
            switch (sortingMode)
            {
                case SoundSortingMode.Name:
                    // The comparer is rebuilt on every sort, so it uses the UI culture in effect
                    // at that moment.
                    var comparer = new CustomStringComparer(currentCultureManager.UiCulture, ignoreCase: true, ignoreSoftHyphen: false);
                    UserSounds = userSounds.OrderBy(x => x.Title, comparer).ToList();
                    break;
                case SoundSortingMode.Date:
                    // Descending order: timestamps 10, 30 and 20 are sorted to 30, 20, 10.
                    UserSounds = userSounds.OrderByDescending(x => x.CreationTimestamp).ToList();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(sortingMode), sortingMode, null);
            }
        }

        private void OnCurrentSoundPlayingChanged(IObservedChange<IPlayerRemoteControl, bool> observableSoundChange)
        {
            CurrentSoundPlayingChanged(observableSoundChange.Value);
        }

        private void CurrentSoundPlayingChanged(bool observableSoundChange)
        {
            // When called off the dispatcher thread, it queues itself there with the same value
            // and returns.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch<bool>(CurrentSoundPlayingChanged, observableSoundChange);
                return;
            }

            // All flags are cleared first; ToList takes a snapshot before the items are changed.
            UserSounds.Where(x => x.IsPlaying).ToList().ForEach(x => x.IsPlaying = false);
            if (observableSoundChange)
            {
                // Matched by reference to the player's current sound; if that sound is not in this
                // list, no item is marked.
                var sound = UserSounds.FirstOrDefault(x => x.Sound == player.CurrentSound?.Sound);
                if (sound != null)
                {
                    sound.IsPlaying = true;
                }
            }
        }
    }
}
