using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Logic;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary
{
    /// <summary>
    /// Holds a single sound entry to display in the sound library.
    /// </summary>
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class SoundItemVm : ReactiveObject, IDisposable
    {
        /// <summary>
        /// Autofac fills in the scene manager, player and logic; callers of this delegate supply
        /// only the sound.
        /// </summary>
        public delegate SoundItemVm Factory(ObservableSound sound);

        /// <summary>
        /// Identifies sound items in data transfer, for example when an item is dragged onto a
        /// scene.
        /// </summary>
        public const string DataFormat = "SoundItem";

        private readonly IEditedScenesManager editedSceneManager;
        private readonly IPlayerRemoteControl player;
        private readonly ISceneLogic logic;
        private readonly ObservableSound sound;
        private readonly RelayCommand addSoundCommand;
        private readonly IDisposable playerSubscriber;
        private bool isPlaying;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        /// <param name="sound">The sound object backing this entity.</param>
        /// <param name="editedSceneManager">The manager of the scenes being edited.</param>
        public SoundItemVm(ObservableSound sound, IEditedScenesManager editedSceneManager,
            IPlayerRemoteControl player, ISceneLogic logic)
        {
            this.editedSceneManager = editedSceneManager;
            this.player = player;
            this.logic = logic;
            this.sound = sound;
            this.addSoundCommand = new RelayCommand(AddSoundAction, CanAddSoundAction);

            // Only values after a change are observed, so the item tracks whether the shared
            // player is playing this sound.
            playerSubscriber = player
                .ObservableForProperty(s => s.CurrentSoundPlaying, beforeChange: false)
                .Subscribe(OnObservableSoundChanged);
        }

        /// <summary>
        /// Gets the title of this sound.
        /// </summary>
        public ILocalized<string> Title => sound.Title;

        /// <summary>
        /// Gets the underlying sound object.
        /// </summary>
        public ObservableSound Sound => sound;

        /// <summary>
        /// Gets the tags of this sound.
        /// </summary>
        public IEnumerable<ObservableTag> Tags => sound.Tags;

        /// <summary>
        /// Gets the command to create a new library object from this sound.
        /// </summary>
        public ICommand AddSoundCommand => addSoundCommand;

        /// <summary>
        /// Returns true if this item is playing values false otherwise.
        /// </summary>
        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                // The branch tests the old state, not the incoming value: a playing item stops the
                // player and an idle one starts its own sound.
                if (isPlaying)
                {
                    player.StopSound();
                }
                else
                {
                    player.PlaySound(new ObservableSoundInScene(sound));
                }

                // Assigning the same value still reaches the player before this no-op, so the
                // branch runs on every set.
                this.RaiseAndSetIfChanged(ref isPlaying, value);
            }
        }

        /// <summary>
        /// Clean up when this entity is not used anymore.
        /// </summary>
        public void Dispose()
        {
            // Disposing drops the player subscription; without it the player keeps updating this
            // item after the library discards it.
            playerSubscriber.Dispose();
        }

        /// <summary>
        /// The Action performed by the command to add a new element.
        /// </summary>
        private void AddSoundAction()
        {
            // Playback stops before the sound is placed so the preview does not carry on over the
            // edited scene.
            player.StopSound();
            var editedScene = editedSceneManager.CurrentScene;
            // The new sound starts at the first slot not taken by a sound already in the current
            // scene.
            var addedSound = new ObservableSoundInScene(Sound)
            {
                StartingCoordinates = SceneLocationVm.GetFirstFreeSlot(editedScene.Scene.Sounds.Select(s => new NormalCartesianCoordinates2D(s.StartingCoordinates)))
            };
            logic.TryAddSoundToScene(editedScene.Scene, addedSound);
        }

        /// <summary>
        /// Asks if the AddSound Action can be performed.
        /// </summary>
        /// <returns>True if it can.</returns>
        private bool CanAddSoundAction() => true;

        private void OnObservableSoundChanged(IObservedChange<IPlayerRemoteControl, bool> observableSoundChange)
        {
            // Only the item whose sound is the player's current sound counts as playing; every
            // other item reads false when the player state changes.
            isPlaying = observableSoundChange.Value && player.CurrentSound?.Sound == sound;
            // The field is set directly, bypassing the setter, so the notification does not start
            // or stop the player again.
            this.RaisePropertyChanged(nameof(IsPlaying));
        }
    }
}
