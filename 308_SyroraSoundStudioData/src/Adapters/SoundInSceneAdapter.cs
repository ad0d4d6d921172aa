/*
 * Converts the placement of a sound within a scene between its stored model and an observable
 * wrapper around the repository's sound. Loading resolves the referenced sound by RefId and builds
 * the starting polar coordinates from distance and angle. It also combines a per-scene title with
 * the sound's own title and attaches movement converted by MovementAdapter. Saving flattens the
 * same fields back, taking the sound's id and title from the wrapper.
 */
using System.Collections.Generic;

using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Adapters {
    internal sealed class SoundInSceneAdapter {

        private readonly IDataRepository repository;
        private readonly ILocalizedResourceProvider resourceProvider;

        public SoundInSceneAdapter(IDataRepository repository, ILocalizedResourceProvider resourceProvider) {
            this.repository = repository;
            this.resourceProvider = resourceProvider;
        }

        public ObservableSoundInScene ModelToObservable(SoundInSceneModel soundInScene) {
            if(soundInScene == null) {
                return null;
            }

            // A scene naming a sound that is no longer in the repository maps to null.
            var sound = repository.Sounds.Get(soundInScene.RefId);
            if(sound == null) {
                return null;
            }
            // This local name hides the field; from here on it means the provider for this
            // placement's own Resources list.
            var resourceProvider = this.resourceProvider.GetProviderForList(soundInScene.Resources);

            // Distance in meters goes first and angle in degrees second into the coordinates. The
            // scene-specific title wins when present, otherwise the sound's title shows: a
            // placement without its own title, for a sound titled Rain, displays Rain.
            var observable = new ObservableSoundInScene(sound) {
                StartingCoordinates = new PolarHCPCoordinates2D(
                    soundInScene.DistanceMeters,
                    soundInScene.AngleDegrees),
                Volume = soundInScene.Volume,
                IsMuted = soundInScene.IsMuted,

                Title = new DerivedLocalized<string, string, string>(
                    resourceProvider.GetUiLocalization("Title", soundInScene.Title),
                    sound.Title,
                    (soundInSceneTitle, soundTitle) => soundInSceneTitle ?? soundTitle
                ).ToEditable()
            };

            // Converted only after the observable exists, because MovementAdapter receives the
            // observable itself.
            observable.Movement = new MovementAdapter().ModelToObservable(soundInScene.Movement, observable);

            return observable;
        }

        public SoundInSceneModel ObservableToModel(ObservableSoundInScene soundInScene) {
            if(soundInScene == null) {
                return null;
            }

            // Angle and distance are read back from StartingCoordinates into separate model
            // fields; RefTitle takes the sound title's Value, not its invariant value as the other
            // reference writers do.
            return new SoundInSceneModel {
                RefId = soundInScene.SoundId,
                RefTitle = soundInScene.SoundTitle.Value,
                Title = soundInScene.Title.Value,
                AngleDegrees = soundInScene.StartingCoordinates.Angle,
                DistanceMeters = soundInScene.StartingCoordinates.Distance,
                Volume = soundInScene.Volume,
                IsMuted = soundInScene.IsMuted,
                Movement = new MovementAdapter().ObservableToModel(soundInScene.Movement),
            };
        }

        /// <summary>
        /// Clears the target first; nulls from null models are added as they are, while models
        /// naming a missing sound are skipped.
        /// </summary>
        public void ModelsToObservable(IList<SoundInSceneModel> fromSounds, IList<ObservableSoundInScene> toSounds) {
            toSounds.Clear();

            foreach (var model in fromSounds) {
                var observable = ModelToObservable(model);
                if(model == null || observable != null) {
                    toSounds.Add(observable);
                }
            }
        }

        public void ObservablesToModel(IList<ObservableSoundInScene> fromSounds, IList<SoundInSceneModel> toSounds) {
            // Clears the target, then adds one entry per source item in order, including null for
            // a null item; nothing is skipped on save.
            toSounds.Clear();

            foreach(var observable in fromSounds) {
                toSounds.Add(ObservableToModel(observable));
            }
        }
    }
}
