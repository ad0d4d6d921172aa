/*
 * Holds the scenes of one package part, converting through a SceneAdapter made for this repository
 * and preset flag. It also finds the scenes that use a given sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Data.Adapters;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Containers
{
    [Component]
    internal sealed class SceneDataContainer : DataContainer<SceneModel, ObservableScene>, ISceneDataContainer
    {
        private readonly SceneAdapter adapter;

        public SceneDataContainer(IList<SceneModel> models, Dictionary<Guid, ObservableScene> items, IDataRepository repository, bool isPreset, SceneAdapter.Factory sceneAdapterFactory)
            : base(models, items, repository, isPreset)
        {
            adapter = sceneAdapterFactory(repository, isPreset);
        }

        public delegate SceneDataContainer Factory(IList<SceneModel> models, Dictionary<Guid, ObservableScene> items, IDataRepository repository, bool isPreset);

        public IEnumerable<ObservableScene> GetScenesUsingSound(Guid soundId)
        {
            // A scene matches when any of its sounds has the id, or when its background has a
            // sound with that id. For example, a sound used only as a background sound is still
            // found.
            return GetAll().Where(s => s.Sounds.Any(x => x.SoundId == soundId) || (s.Background?.Sound != null && s.Background.SoundId == soundId));
        }

        protected override Guid GetId(SceneModel model) => model.Id;

        protected override ObservableScene ModelToObservable(SceneModel model) => adapter.ModelToObservable(model);

        protected override SceneModel ObservableToModel(ObservableScene observable) => adapter.ObservableToModel(observable);

        protected override bool Reload(ObservableScene observable, SceneModel model)
        {
            // Scenes are always reloaded into the existing observable, so whoever holds a scene
            // keeps the same instance after a reload.
            adapter.ReloadObservableFromModel(observable, model);
            return true;
        }
    }
}
