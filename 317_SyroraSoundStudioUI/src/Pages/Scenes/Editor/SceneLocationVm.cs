/*
 * Editor view model for a scene's sound plane. It lets the user drag a sound onto a circular area,
 * previews it through the player, and on drop adds it to the scene or moves it there; dragging an
 * existing sound out removes it. The drag commands run in the order enter, over, then leave or
 * drop, and the adapter's OnDrop event then runs DragDropCleanup or DragDropRemove to restore
 * visibility, volume and coordinates. The fields originalSoundCoordinates, originalVolumeScaling
 * and dropped carry state between these calls. Subscriptions to scene and settings changes keep
 * guide highlights, the first-sound flag and BackgroundSound current until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Helpers;
using Syrora.SoundStudio.UI.Logic;
using ReactiveUI;
using Splat;
using Math = System.Math;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class SceneLocationVm : ReactiveObject, IDisposable
    {
        /// <summary>
        /// SlotSize is both the minimum clearance GetFirstFreeSlot needs around a slot and the
        /// tolerance for highlighting a guide ring.
        /// </summary>
        private const double SlotSize = 0.3;
        /// <summary>
        /// SlotDistance is the radius on which free slots are searched, and SlotStepAngle is the
        /// angular step of that search.
        /// </summary>
        private const double SlotDistance = 4;
        private const double SlotStepAngle = 15;
        private static readonly Logger<SceneLocationVm> Logger = new NLogLogger<SceneLocationVm>();

        /// <summary>
        /// Four fixed guide rings at radii 1 to 4; UpdateGuideHighlights lights the one near the
        /// dragged sound's starting distance.
        /// </summary>
        public IEnumerable<SceneGuide> Guides { get; } =
            new SceneGuide[]
            {
                new SceneGuide(1),
                new SceneGuide(2),
                new SceneGuide(3),
                new SceneGuide(4),
            };

        private readonly IPlayerRemoteControl player;
        private readonly ISceneLogic logic;
        private readonly IUserTrackingInfo userInfo;

        private readonly ObservableScene scene;
        private readonly IDisposable hcpDataChanged;
        private readonly IDisposable sceneBackgroundChanged;
        private readonly IDisposable sceneSoundsChanged;
        /// <summary>
        /// Non-null only while an existing scene sound is being dragged. It is recorded on the
        /// first DragEnter and cleared in DragDropCleanup, so later re-entries keep the first
        /// values.
        /// </summary>
        private PolarHCPCoordinates2D originalSoundCoordinates;
        /// <summary>
        /// Set by a drop or cleanup so that a DragLeave arriving after the drop does nothing;
        /// DragEnter resets it.
        /// </summary>
        private bool dropped;
        private double originalVolumeScaling;
        private SoundLocationVm selectedSound;

        public SceneLocationVm(
            ObservableScene scene,
            IReactiveDerivedList<SoundLocationVm> foregroundSounds,
            IPlayerRemoteControl player,
            IHcpSettingsManager settingsManager,
            ISceneLogic logic,
            IUserTrackingInfo userInfo)
        {
            this.player = player;
            this.scene = scene;
            this.logic = logic;
            this.userInfo = userInfo;

            // The three subscriptions kept here are released in Dispose.
            hcpDataChanged = settingsManager.HcpData.Changed.Subscribe(HcpDataChanged);

            sceneBackgroundChanged = scene.Changed
                                          .Where(x => x.PropertyName == nameof(ObservableScene.Background))
                                          .Subscribe(_ => this.RaisePropertyChanged(nameof(BackgroundSound)));

            sceneSoundsChanged = scene.Sounds.Changed
                                          .Subscribe(_ =>
                                          {
                                              UpdateGuideHighlights();
                                              UpdateFirstSound();
                                          });

            Sounds = foregroundSounds;
            // Called once here because the Sounds.Changed subscription only reacts to later
            // changes.
            UpdateFirstSound();

            DragEnterCommand = new RelayCommand<DraggedSoundAdapter>(DragEnterAction);
            DragLeaveCommand = new RelayCommand<DraggedSoundAdapter>(DragLeaveAction);
            DragOverCommand = new RelayCommand<DraggedSoundAdapter>(DragOverAction);
            DropCommand = new RelayCommand<DraggedSoundAdapter>(DropAction);
        }

        public ICommand DropCommand { get; }
        public ICommand DragEnterCommand { get; }
        public ICommand DragLeaveCommand { get; }
        public ICommand DragOverCommand { get; }

        /// <summary>
        /// The getter falls back to the origin when nothing is dragged. The setter is ignored
        /// without a dragged sound or when its movement forbids repositioning; a null movement
        /// allows it.
        /// </summary>
        public BaseCoordinates2D CartesianLocation
        {
            get => DraggedSound?.Coordinates ?? new PolarHCPCoordinates2D(0, 0);
            set
            {
                if (DraggedSound != null && (DraggedSound.Movement?.CanReposition ?? true))
                {
                    DraggedSound.ManuallyUpdateCoordinates(value);
                    this.RaisePropertyChanged(nameof(CartesianLocation));
                }
            }
        }

        private ObservableSoundInScene draggedSound;

        public ObservableSoundInScene DraggedSound
        {
            get => draggedSound;
            set => this.RaiseAndSetIfChanged(ref draggedSound, value);
        }

        public SoundLocationVm SelectedSound
        {
            get => selectedSound;
            set
            {
                if (selectedSound != value)
                {
                    selectedSound = value;
                    this.RaisePropertyChanged(nameof(SelectedSound));
                }
            }
        }

        public ObservableBackgroundInScene BackgroundSound => scene.Background;

        public IReactiveDerivedList<SoundLocationVm> Sounds { get; }

        /// <summary>
        /// Removes the sound from the scene and marks the first remaining entry in Sounds as first.
        /// </summary>
        public void RemoveSound(ObservableSoundInScene sound)
        {
            scene.Sounds.Remove(sound);
            if (!Sounds.IsEmpty)
            {
                Sounds[0].IsFirst = true;
            }
        }

        /// <summary>
        /// Tries points at distance 4 with angles 0, 15, -15, 30, -30, up to 165 and -165,
        /// alternating sides. It returns the first point farther than SlotSize from every given
        /// sound, or null when all are taken.
        /// </summary>
        internal static PolarHCPCoordinates2D GetFirstFreeSlot(IEnumerable<ICartesianCoordinates2D> sounds)
        {
            // Materialised once so the sounds are not enumerated again for each tried angle.
            IList<ICartesianCoordinates2D> list =
                sounds as IList<ICartesianCoordinates2D>
                ?? sounds.ToList();

            double angle = 0;

            do
            {
                PolarHCPCoordinates2D plSlot = new PolarHCPCoordinates2D(SlotDistance, angle);
                var xySlot = new NormalCartesianCoordinates2D(plSlot);
                // A slot is rejected when any sound lies within SlotSize (0.3), measured as
                // straight-line Cartesian distance.
                bool reject = !list.Select(sound => Math.Sqrt((xySlot.X - sound.X) * (xySlot.X - sound.X) + (xySlot.Y - sound.Y) * (xySlot.Y - sound.Y))).All(dist => !(dist <= SlotSize));

                if (!reject)
                {
                    return plSlot;
                }

                // Example: 0 becomes 15, 15 becomes -15, and -15 becomes 30. After -165 the angle
                // becomes 180 and the loop ends.
                angle = angle <= 0 ? (-angle + SlotStepAngle) : -angle;
            }
            while (Math.Abs(angle) < 180);

            return null;
        }

        private void DropAction(DraggedSoundAdapter soundAdapter)
        {
            // Drops of sounds whose movement forbids repositioning are ignored; a null movement
            // counts as allowing repositioning, as in CartesianLocation.
            if (!(soundAdapter.DraggedSoundInScene.Movement?.CanReposition ?? true))
            {
                return;
            }

            player.StopSound();
            // The drop position becomes the sound's starting position, capped by
            // TruncateSoundLocation.
            DraggedSound.StartingCoordinates = TruncateSoundLocation(DraggedSound.Coordinates);

            // Only sounds not already in the scene are added through the logic layer. If it
            // refuses, the drag result becomes None.
            if (!scene.Sounds.Contains(soundAdapter.DraggedSoundInScene))
            {
                soundAdapter.DraggedSoundInScene = null; // Force a clone, so that the sound will not be removed when collapsing the view again.

                if (!logic.TryAddSoundToScene(scene, DraggedSound))
                {
                    soundAdapter.DragResult = DragResult.None;
                }
            }

            UpdateGuideHighlights();
            dropped = true;
        }

        private void DragEnterAction(DraggedSoundAdapter soundAdapter)
        {
            if (soundAdapter.DraggedSoundInScene == null)
            {
                // A sound entering from outside the scene is wrapped in a new scene sound and
                // previewed at once.
                DraggedSound = soundAdapter.DraggedSoundInScene = new ObservableSoundInScene(soundAdapter.DraggedSound, 0.5, 0, 0);
                player.PlaySound(DraggedSound);
            }
            else if (Sounds.Any(s => s.Sound == soundAdapter.DraggedSoundInScene))
            {
                Sounds.First(s => s.Sound == soundAdapter.DraggedSoundInScene).IsVisible = false;
                DraggedSound = soundAdapter.DraggedSoundInScene;

                if (originalSoundCoordinates == null)
                {
                    originalSoundCoordinates = DraggedSound.StartingCoordinates;
                    originalVolumeScaling = DraggedSound.VolumeScaling;
                }
                else
                {
                    DraggedSound.VolumeScaling = originalVolumeScaling;
                }

                // Re-entering undoes DragLeave's switch to DragDropRemove, so a drop inside the
                // plane only cleans up.
                soundAdapter.OnDrop -= DragDropRemove;
            }

            dropped = false;
            soundAdapter.OnDrop += DragDropCleanup;

            // Start time read by LogManualSoundMovement when the drag ends.
            dragStartTimestamp = DateTime.Now;
        }

        private void DragLeaveAction(DraggedSoundAdapter soundAdapter)
        {
            // A leave that follows a drop is ignored.
            if (dropped)
            {
                return;
            }

            // An existing sound dragged out is muted and marked for removal; DragDropRemove then
            // runs on drop. A new sound instead stops its preview and ends with no result.
            if (scene.Sounds.Any(s => s == soundAdapter.DraggedSoundInScene))
            {
                soundAdapter.OnDrop -= DragDropCleanup;
                soundAdapter.OnDrop += DragDropRemove;
                DraggedSound.VolumeScaling = 0;
                soundAdapter.DragResult = DragResult.Remove;
            }
            else
            {
                player.StopSound();
                soundAdapter.DraggedSoundInScene = null; // Force a clone, so that the sound will not be removed when collapsing the view again.
                soundAdapter.DragResult = DragResult.None;
            }

            DraggedSound = null;

            UpdateGuideHighlights();
        }

        private void DragOverAction(DraggedSoundAdapter soundAdapter)
        {
            UpdateGuideHighlights();

            // Distances under 5 count as inside the plane: Move for a sound already in the scene,
            // Copy for a new one.
            if (DraggedSound.Coordinates.Distance < 5)
            {
                soundAdapter.DragResult = scene.Sounds.Any(s => s == DraggedSound)
                    ? DragResult.Move
                    : DragResult.Copy;
            }
            else
            {
                soundAdapter.DragResult = DragResult.MoveInvalid;
            }
        }

        private DateTime dragStartTimestamp;

        /// <summary>
        /// Runs when the drag ends. It logs long drags, shows the list entry again and stops the
        /// preview. For an existing sound it restores the volume, and it restores the starting
        /// coordinates only when the drag was cancelled.
        /// </summary>
        private void DragDropCleanup(object sender, EventArgs<bool> cancelled)
        {
            LogManualSoundMovement();

            var lastDraggedSound = Sounds.FirstOrDefault(s => s.Sound == DraggedSound);
            if (lastDraggedSound != null)
            {
                lastDraggedSound.IsVisible = true;
            }

            DraggedSound = null;
            player.StopSound();
            dropped = true;

            var adapter = sender as DraggedSoundAdapter;
            var sceneSound = adapter?.DraggedSoundInScene;
            if (sceneSound == null)
            {
                return;
            }

            if (originalSoundCoordinates != null)
            {
                if (cancelled.Value)
                {
                    sceneSound.StartingCoordinates = originalSoundCoordinates;
                }

                sceneSound.VolumeScaling = originalVolumeScaling;
            }

            originalSoundCoordinates = null;
        }

        private void DragDropRemove(object sender, EventArgs<bool> cancelled)
        {
            var adapter = sender as DraggedSoundAdapter;
            // With no adapter the result defaults to Remove.
            DragResult result = adapter?.DragResult ?? DragResult.Remove;

            // Removes only on a completed drop whose last result was Remove; otherwise the hidden
            // list entry is shown again. Cleanup runs in both cases.
            if (!cancelled.Value && result == DragResult.Remove)
            {
                RemoveSound(adapter?.DraggedSoundInScene);
            }
            else
            {
                var lastDraggedSound = Sounds.FirstOrDefault(s => s.Sound == adapter?.DraggedSoundInScene);
                if (lastDraggedSound != null)
                {
                    lastDraggedSound.IsVisible = true;
                }
            }

            DragDropCleanup(sender, cancelled);
        }

        /// <summary>
        /// Logs user activity only for drags longer than 3 seconds. Setting the timestamp to
        /// MaxValue makes the difference negative, so a second call without a new DragEnter logs
        /// nothing.
        /// </summary>
        private void LogManualSoundMovement()
        {
            var timeDifference = DateTime.Now - dragStartTimestamp;

            if (timeDifference > TimeSpan.FromSeconds(3))
            {
                Logger.TraceUser(userInfo.UserId, "Manual sound movement", timeDifference.ToString(), "UserActivity");
            }

            dragStartTimestamp = DateTime.MaxValue;
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public class SceneGuide : System.ComponentModel.INotifyPropertyChanged
        {
            public double CartesianRadius { get; }

            private bool highlighted;

            public bool Highlighted
            {
                get => highlighted;
                set
                {
                    highlighted = value;
                    OnPropertyChanged();
                }
            }

            public SceneGuide(double radius)
            {
                CartesianRadius = radius;
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void UpdateGuideHighlights()
        {
            if (DraggedSound != null)
            {
                foreach (var guide in Guides)
                {
                    // Example: a starting distance of 2.2 gives 0.2 for guide 2, which is
                    // highlighted, and 0.8 for guide 3, which is not.
                    var difference = Math.Abs(guide.CartesianRadius - DraggedSound.StartingCoordinates.Distance);
                    guide.Highlighted = difference < SlotSize;
                }
            }
            else
            {
                foreach (var guide in Guides)
                {
                    guide.Highlighted = false;
                }
            }
        }

        /// <summary>
        /// Clears every flag, then marks only the first sound, if there is one.
        /// </summary>
        private void UpdateFirstSound()
        {
            foreach (var sound in Sounds)
            {
                sound.IsFirst = false;
            }

            if (!Sounds.IsEmpty)
            {
                Sounds[0].IsFirst = true;
            }
        }

        /// <summary>
        /// Example: a distance of 5.6 becomes 5.15 at the same angle. Distances of 5.3 or less,
        /// including those between 5 and 5.3, pass unchanged.
        /// </summary>
        private PolarHCPCoordinates2D TruncateSoundLocation(PolarHCPCoordinates2D value)
        {
            if (value.Distance > 5.3)
            {
                return new PolarHCPCoordinates2D(5.15, value.Angle);
            }

            return value;
        }

        private void HcpDataChanged(IReactivePropertyChangedEventArgs<IReactiveObject> reactivePropertyChangedEventArgs)
        {
            // When the scene units change, Guides is re-raised so bindings reread it, and the
            // highlights are recomputed.
            if (reactivePropertyChangedEventArgs.PropertyName == nameof(Syrora.SoundStudio.Data.Observables.Hcp.ObservableHcpData.SceneUnits))
            {
                this.RaisePropertyChanged(nameof(Guides));
                UpdateGuideHighlights();
            }
        }

        /// <summary>
        /// Creates an instance from a scene and its foreground sound list; the other constructor
        /// parameters are not part of this signature.
        /// </summary>
        public delegate SceneLocationVm Factory(ObservableScene scene, IReactiveDerivedList<SoundLocationVm> foregroundSounds);

        /// <summary>
        /// Ends the settings, background and sound-list subscriptions.
        /// </summary>
        public void Dispose()
        {
            hcpDataChanged.Dispose();
            sceneBackgroundChanged.Dispose();
            sceneSoundsChanged.Dispose();
        }
    }
}
