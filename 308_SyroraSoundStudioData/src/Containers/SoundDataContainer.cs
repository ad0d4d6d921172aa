/*
 * Holds the sounds of one package part, converting through a SoundAdapter. It also keeps each
 * sound's audio as a stream in the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syrora.SoundStudio.Data.Adapters;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Containers
{
    [Component]
    internal sealed class SoundDataContainer : DataContainer<SoundModel, ObservableSound>, ISoundDataContainer
    {
        private const string SoundsFolder = "sounds/";
        private readonly SoundAdapter adapter;

        public SoundDataContainer(IList<SoundModel> models, Dictionary<Guid, ObservableSound> items, IDataRepository repository, bool isPreset, SoundAdapter.Factory soundAdapterFactory)
            : base(models, items, repository, isPreset)
        {
            adapter = soundAdapterFactory(repository, isPreset);
        }

        public delegate SoundDataContainer Factory(IList<SoundModel> models, Dictionary<Guid, ObservableSound> items, IDataRepository repository, bool isPreset);

        /// <summary>
        /// Stores the sound with its audio; the audio goes to the user content under the sound's id.
        /// </summary>
        public void Store(ObservableSound sound, Stream audioStream)
        {
            var uri = new Uri("data://user/" + SoundsFolder + sound.Id.ToString("N") + ".wav");
            Repository.StoreStreamForUri(uri, audioStream);
            sound.AudioResourceUri = new ConstantLocalized<Uri>(uri).ToEditable();
            Store(sound);
        }

        public override void Delete(ObservableSound item)
        {
            // The base deletion runs first, so a preset container throws before any audio is
            // removed. A sound without an audio uri deletes only its entry.
            base.Delete(item);
            var uri = item.AudioResourceUri?.Value;
            if (uri != null)
            {
                Repository.DeleteStreamForUri(uri);
            }
        }

        protected override Guid GetId(SoundModel model) => model.Id;

        protected override ObservableSound ModelToObservable(SoundModel model) => adapter.ModelToObservable(model);

        protected override SoundModel ObservableToModel(ObservableSound observable) => adapter.ObservableToModel(observable);
    }
}
