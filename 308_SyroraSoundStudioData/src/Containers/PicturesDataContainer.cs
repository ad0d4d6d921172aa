/*
 * Holds the pictures of one package part and hands every conversion to a PicturesAdapter built
 * from the repository, the resource provider and the preset flag.
 */
using System;
using System.Collections.Generic;
using Syrora.SoundStudio.Data.Adapters;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Containers
{
    internal sealed class PicturesDataContainer : DataContainer<PictureModel, ObservablePicture>, IPicturesDataContainer
    {
        private readonly PicturesAdapter adapter;

        public PicturesDataContainer(IList<PictureModel> models, Dictionary<Guid, ObservablePicture> items, IDataRepository repository, ILocalizedResourceProvider resourceManager, bool isPreset)
            : base(models, items, repository, isPreset)
        {
            // The adapter is created here rather than supplied. With no Reload override, a
            // reloaded picture is always a new observable.
            adapter = new PicturesAdapter(repository, resourceManager, isPreset);
        }

        protected override Guid GetId(PictureModel model) => model.Id;

        protected override ObservablePicture ModelToObservable(PictureModel model) => adapter.ModelToObservable(model);

        protected override PictureModel ObservableToModel(ObservablePicture observable) => adapter.ObservableToModel(observable);
    }
}
