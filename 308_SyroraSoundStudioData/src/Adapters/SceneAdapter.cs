/*
 * Converts scenes between stored models and observable scenes, and handles the two kinds of scene
 * references kept in application settings: timed references and beam-setting references. Loading
 * either builds a fresh observable from the injected factory or refills an existing one in place
 * through ReloadObservableFromModel. Both paths pass the background, picture, sounds and tags to
 * their own adapters. The background adapter is built once per SceneAdapter, while the picture,
 * sound and tag adapters are built anew in each call. Saving runs the same adapters in reverse,
 * and the isPreset flag is stamped on every loaded scene and passed down to picture conversion.
 */
using JetBrains.Annotations;

using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Data.Utils;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Adapters {
    [Component]
    internal sealed class SceneAdapter : IReloadingAdapter<SceneModel, ObservableScene> {
        /// <summary>
        /// Only the repository and preset flag are given per call; the scene factory and resource
        /// provider are the constructor's other arguments and are not part of this delegate.
        /// </summary>
        public delegate SceneAdapter Factory([NotNull] IDataRepository repository, bool isPreset);

        private readonly IDataRepository repository;
        private readonly ObservableScene.Factory sceneFactory;
        private readonly bool isPreset;
        private readonly ILocalizedResourceProvider resourceManager;
        private readonly BackgroundSoundInSceneAdapter backgroundAdapter;

        public SceneAdapter([NotNull] IDataRepository repository, [NotNull] ObservableScene.Factory sceneFactory,
            bool isPreset, [NotNull] ILocalizedResourceProvider resourceManager) {

            this.repository = repository;
            this.sceneFactory = sceneFactory;
            this.isPreset = isPreset;
            this.resourceManager = resourceManager;

            // Created once here and reused by every load, reload and save on this instance.
            this.backgroundAdapter = new BackgroundSoundInSceneAdapter(repository);
        }

        public ObservableScene ModelToObservable(SceneModel scene) {
            if(scene == null) {
                return null;
            }

            // Same steps as ReloadObservableFromModel, except that the target is a new instance
            // and its dirty state is not reset afterwards.
            var observableScene = this.sceneFactory();

            var resourceProviderForList = this.resourceManager.GetProviderForList(scene.Resources);
            observableScene.Id = scene.Id;
            observableScene.Title = resourceProviderForList.GetUiLocalization("Title", scene.Title).ToEditable();

            observableScene.Background = this.backgroundAdapter.ModelToObservable(scene.Background);
            // The picture is resolved from the repository by reference; a picture absent there
            // leaves Picture null rather than failing the load.
            observableScene.Picture = new PicturesAdapter(
                repository, resourceManager, isPreset).ModelReferenceToObservable(scene.Picture);
            observableScene.IsPreset = isPreset;


            var soundAdapter = new SoundInSceneAdapter(repository, resourceManager);
            // Placements whose sound RefId is not in the repository are dropped from the scene's
            // Sounds list.
            soundAdapter.ModelsToObservable(scene.Sounds, observableScene.Sounds);

            var tagAdapter = new TagAdapter(repository, resourceManager);
            // A tag absent from the repository makes TagAdapter throw, so one dangling tag fails
            // the whole scene conversion, unlike a dangling sound or picture.
            tagAdapter.ModelReferencesToObservable(scene.Tags, observableScene.Tags);

            return observableScene;
        }

        /// <summary>
        /// Refreshes an existing observable from a model in place, so holders of the scene object
        /// keep the same instance; neither argument is null-checked, and the Sounds and Tags lists
        /// are cleared and refilled.
        /// </summary>
        public void ReloadObservableFromModel(ObservableScene scene, SceneModel sceneModel) {
            var resourceProviderForList = this.resourceManager.GetProviderForList(sceneModel.Resources);

            scene.Id = sceneModel.Id;
            scene.Title = resourceProviderForList.GetUiLocalization("Title", sceneModel.Title).ToEditable();

            scene.Background = this.backgroundAdapter.ModelToObservable(sceneModel.Background);
            scene.Picture = new PicturesAdapter(
                repository, resourceManager, isPreset).ModelReferenceToObservable(sceneModel.Picture);
            scene.IsPreset = isPreset;

            var soundAdapter = new SoundInSceneAdapter(repository, resourceManager);
            soundAdapter.ModelsToObservable(sceneModel.Sounds, scene.Sounds);

            var tagAdapter = new TagAdapter(this.repository, this.resourceManager);
            tagAdapter.ModelReferencesToObservable(sceneModel.Tags, scene.Tags);

            // Runs last, after every field and list has been replaced, so the dirty flag is reset
            // only once the scene matches the model.
            scene.ResetIsDirty();
        }

        #region Scene reference

        public Observables.Hcp.ObservableTimedSceneReference ModelReferenceToObservable(TimedSceneReferenceModel scene) {
            if(scene == null) {
                return null;
            }

            // The scene is looked up by RefId; the title stored in the reference plays no part in
            // loading.
            var model = this.repository.Scenes.Get(scene.RefId);

            // A reference to a scene no longer in the repository yields null, which the list
            // overloads below skip.
            if(model == null) {
                return null;
            }

            return new Observables.Hcp.ObservableTimedSceneReference(model, scene.LastAccessTime);
        }

        public Observables.Hcp.ObservableSceneBeamSettings ModelReferenceToObservable(SceneBeamSettingsModel scene) {

            if(scene == null) {
                return null;
            }

            var model = this.repository.Scenes.Get(scene.RefId);

            if(model == null) {
                return null;
            }

            return new Observables.Hcp.ObservableSceneBeamSettings(model, scene.BeamType);
        }

        public void ModelReferencesToObservable(
            [NotNull] System.Collections.Generic.IList<TimedSceneReferenceModel> fromScenes,
            [NotNull] System.Collections.Generic.IList<Observables.Hcp.ObservableTimedSceneReference> toScenes) {

            // The target is cleared first, so afterwards it holds just the resolvable entries of
            // the source in source order; for example, three references of which one names an
            // absent scene give two entries.
            toScenes.Clear();

            foreach(var scene in fromScenes) {
                var modelReferenceToObservable = this.ModelReferenceToObservable(scene);
                if (modelReferenceToObservable != null) {
                    toScenes.Add(modelReferenceToObservable);
                }
            }
        }

        public void ModelReferencesToObservable(
            [NotNull] System.Collections.Generic.IList<SceneBeamSettingsModel> fromScenes,
            [NotNull] System.Collections.Generic.IList<Observables.Hcp.ObservableSceneBeamSettings> toScenes) {

            // Same clear-then-fill and skip-unresolved rule as the timed overload, for
            // beam-setting references.
            toScenes.Clear();

            foreach(var scene in fromScenes) {
                var modelReferenceToObservable = this.ModelReferenceToObservable(scene);
                if (modelReferenceToObservable != null) {
                    toScenes.Add(modelReferenceToObservable);
                }
            }
        }


        #endregion

        public SceneModel ObservableToModel(ObservableScene scene) {
            if(scene == null) {
                return null;
            }

            // Built with this adapter's preset flag, though only ObservableToModelReference is
            // used on it here, which stores the picture's Id and invariant title.
            var pictureAdapter = new PicturesAdapter(repository, resourceManager, isPreset);

            var model = new SceneModel {
                Id = scene.Id,
                Title = scene.Title?.Value,
                Background = this.backgroundAdapter.ObservableToModel(scene.Background),
                Picture = pictureAdapter.ObservableToModelReference(scene.Picture),
            };

            var soundAdapter = new SoundInSceneAdapter(repository, resourceManager);
            // Both calls clear model.Sounds and model.Tags before filling them; tags are saved as
            // references, picked by the TagReferenceModel list overload of ObservablesToModel.
            soundAdapter.ObservablesToModel(scene.Sounds, model.Sounds);

            var tagAdapter = new TagAdapter(repository, resourceManager);
            tagAdapter.ObservablesToModel(scene.Tags, model.Tags);

            return model;
        }

        #region Scene reference

        /// <summary>
        /// Writes the referenced scene's Id and invariant title together with the beam type, so the
        /// observable's Scene must be set.
        /// </summary>
        public SceneBeamSettingsModel ObservableToModelReference(
            [CanBeNull] Observables.Hcp.ObservableSceneBeamSettings scene) {

            if(scene == null) {
                return null;
            }

            return new SceneBeamSettingsModel {
                RefId = scene.Scene.Id,
                RefTitle = scene.Scene.Title?.InvariantValue,
                BeamType = scene.BeamType,
            };
        }

        public TimedSceneReferenceModel ObservableToModelReference(
            [CanBeNull] Observables.Hcp.ObservableTimedSceneReference scene) {

            if(scene == null) {
                return null;
            }

            return new TimedSceneReferenceModel {
                RefId = scene.Scene.Id, RefTitle = scene.Scene.Title?.InvariantValue,
                LastAccessTime = scene.LastAccessTime,
            };
        }

        public void ObservablesToModelReference(
            [NotNull] System.Collections.Generic.IList<Observables.Hcp.ObservableTimedSceneReference> fromScenes,
            [NotNull] System.Collections.Generic.IList<TimedSceneReferenceModel> toScenes) {

            // Unlike loading, nothing is filtered on save: a null entry in the source adds a null
            // reference to the target.
            toScenes.Clear();

            foreach(var scene in fromScenes) {
                toScenes.Add(this.ObservableToModelReference(scene));
            }
        }

        public void ObservablesToModelReference(
            [NotNull] System.Collections.Generic.IList<Observables.Hcp.ObservableSceneBeamSettings> fromScenes,
            [NotNull] System.Collections.Generic.IList<SceneBeamSettingsModel> toScenes) {

            toScenes.Clear();

            foreach(var scene in fromScenes) {
                toScenes.Add(this.ObservableToModelReference(scene));
            }
        }

        #endregion

    }
}
