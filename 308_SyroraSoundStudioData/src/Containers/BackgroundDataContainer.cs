/*
 * Holds the backgrounds of one package part and converts them both ways. Each stored background
 * becomes an observable with a localized title and its sound looked up by id among the
 * repository's sounds.
 */
using System;
using System.Collections.Generic;
using Syrora.SoundStudio.Data.Adapters;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Containers
{
    [Component]
    internal sealed class BackgroundDataContainer : DataContainer<BackgroundModel, ObservableBackground>, IBackgroundDataContainer
    {
        private readonly ILocalizedResourceProvider resourceManager;

        public BackgroundDataContainer(IList<BackgroundModel> models, Dictionary<Guid, ObservableBackground> items, IDataRepository repository, bool isPreset, ILocalizedResourceProvider resourceManager)
            : base(models, items, repository, isPreset)
        {
            this.resourceManager = resourceManager;
        }

        /// <summary>
        /// Factory takes every constructor parameter except the resource provider.
        /// </summary>
        public delegate BackgroundDataContainer Factory(IList<BackgroundModel> models, Dictionary<Guid, ObservableBackground> items, IDataRepository repository, bool isPreset);

        protected override Guid GetId(BackgroundModel model) => model.Id;

        protected override ObservableBackground ModelToObservable(BackgroundModel model)
        {
            // The title comes from the model's own resource list, with the stored title passed
            // alongside the "Title" key.
            var resources = resourceManager.GetProviderForList(model.Resources);
            // Sound is resolved through Repository.Sounds by reference id. If that sound is not
            // found, Get yields null and the background has no sound.
            return new ObservableBackground
            {
                Id = model.Id,
                Title = resources.GetUiLocalization("Title", model.Title).ToEditable(),
                Symbol = model.Symbol,
                Reverberation = model.Reverberation,
                Sound = model.Sound == null ? null : Repository.Sounds.Get(model.Sound.RefId),
            };
        }

        protected override BackgroundModel ObservableToModel(ObservableBackground observable)
        {
            // Title is written from the editable value. The sound reference keeps the sound's id
            // and invariant title, or is null when no sound is set.
            return new BackgroundModel
            {
                Id = observable.Id,
                Title = observable.Title?.Value,
                Symbol = observable.Symbol,
                Reverberation = observable.Reverberation,
                Sound = observable.Sound == null ? null : new SoundReferenceModel { RefId = observable.Sound.Id, RefTitle = observable.Sound.Title?.InvariantValue },
            };
        }
    }
}
