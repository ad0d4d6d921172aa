/*
 * Holds the user's tags, always as a non-preset container, and lists them by class, converting
 * through a TagAdapter built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Data.Adapters;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Containers
{
    internal sealed class TagDataContainer : DataContainer<TagModel, ObservableTag>, ITagDataContainer
    {
        private readonly TagAdapter adapter;

        public TagDataContainer(IList<TagModel> models, Dictionary<Guid, ObservableTag> items, IDataRepository repository, ILocalizedResourceProvider resourceManager)
            : base(models, items, repository, false)
        {
            adapter = new TagAdapter(repository, resourceManager);
        }

        public IReadOnlyCollection<ObservableTag> GetAllRegular()
        {
            // Both filters work on the GetAll snapshot and return a new list on each call; tags of
            // any other class appear in neither list.
            return GetAll().Where(t => t.Class == TagClass.Regular).ToList();
        }

        public IReadOnlyCollection<ObservableTag> GetAllFeature()
        {
            return GetAll().Where(t => t.Class == TagClass.Feature).ToList();
        }

        protected override Guid GetId(TagModel model) => model.Id;

        protected override ObservableTag ModelToObservable(TagModel model) => adapter.ModelToObservable(model);

        protected override TagModel ObservableToModel(ObservableTag observable) => adapter.ObservableToModel(observable);
    }
}
