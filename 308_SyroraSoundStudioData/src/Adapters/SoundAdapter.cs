/*
 * Maps sounds between stored models, references and observable sounds. Loading a full model fills
 * a factory-made observable with a localized title, a prefixed audio URI, a picture and tags.
 * Loading a reference returns the instance the repository already holds. Saving writes the
 * editable values back, strips the URI prefix and reduces the picture and tags to references, with
 * PicturesAdapter and TagAdapter instances created per call.
 */
using JetBrains.Annotations;

using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Data.Utils;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Adapters {
    [Component]
    internal sealed class SoundAdapter
        : IAdapter<SoundModel, ObservableSound> {

        /// <summary>
        /// Only the repository and preset flag vary per call; the sound factory and resource
        /// provider are the remaining constructor arguments.
        /// </summary>
        public delegate SoundAdapter Factory(IDataRepository repository, bool isPreset);

        private static readonly Logger<SoundAdapter> Logger = new NLogLogger<SoundAdapter>();

        private readonly IDataRepository repository;
        private readonly ObservableSound.Factory soundFactory;
        private readonly ILocalizedResourceProvider resourceManager;
        /// <summary>
        /// Stamped on each loaded sound and passed to the URI prefixing and to the picture adapter.
        /// </summary>
        private readonly bool isPreset;


        public SoundAdapter([NotNull] IDataRepository repository, [NotNull] ObservableSound.Factory soundFactory,
            [NotNull] ILocalizedResourceProvider resourceManager, bool isPreset) {
            this.repository = repository;
            this.soundFactory = soundFactory;
            this.resourceManager = resourceManager;
            this.isPreset = isPreset;
        }

        public ObservableSound ModelToObservable(SoundModel sound) {
            if(sound == null) {
                return null;
            }
            
            var observableSound = soundFactory();

            var resourceProviderForList = resourceManager.GetProviderForList(sound.Resources);

            observableSound.Id = sound.Id;
            observableSound.Title = resourceProviderForList.GetUiLocalization("Title", sound.Title).ToEditable();
            observableSound.Duration = sound.Duration;
            observableSound.IsHidden = sound.IsHidden;

            observableSound.Symbol = sound.Symbol;

            // The audio path follows the same prefix rule as picture URIs, driven by isPreset, and
            // ObservableToModel undoes it with UriHelpers.GetPath.
            observableSound.AudioResourceUri = resourceProviderForList.GetContentLocalization(
                        "AudioResourceUri", sound.AudioResourceUri)
                    .ToDeriveLocalized(s => UriHelpers.ToPrefixedUri(s, isPreset))
                    .ToEditable();

            observableSound.IsPreset = isPreset;
            observableSound.CreationTimestamp = sound.CreationTimestamp;
            // An unresolvable picture is logged by PicturesAdapter and leaves Picture null, while
            // an unresolvable tag below throws from TagAdapter and aborts the whole load.
            observableSound.Picture = new PicturesAdapter(repository, resourceManager, isPreset).ModelReferenceToObservable(sound.Picture);

            var tagAdapter = new TagAdapter(repository, resourceManager);

            tagAdapter.ModelReferencesToObservable(sound.Tags, observableSound.Tags);

            return observableSound;
        }

        public ObservableSound ModelReferenceToObservable(SoundReferenceModel model) {
            if(model == null) {
                return null;
            }

            // Returns the repository's own instance, so every reference to one RefId shares a
            // single observable; when it is absent, the miss is logged at debug level and null is
            // returned.
            var observableSound = repository.Sounds.Get(model.RefId);

            if(observableSound == null) {
                Logger.Debug(
                    "SoundAdapter.ModelReferenceToObservable",
                    $"Missing {model.RefTitle} ({model.RefId})");
            }

            return observableSound;
        }

        public SoundModel ObservableToModel(ObservableSound sound) {
            if(sound == null) {
                return null;
            }

            // Takes the Value of each editable field; a null Title object gives a null title, and
            // the picture is saved only as a reference.
            var model = new SoundModel {
                Id = sound.Id,
                Title = sound.Title?.Value,
                Duration = sound.Duration,
                IsHidden = sound.IsHidden,
                AudioResourceUri = UriHelpers.GetPath(sound.AudioResourceUri?.Value),
                Symbol = sound.Symbol,
                Picture = new PicturesAdapter(repository, resourceManager, isPreset).ObservableToModelReference(sound.Picture),
                CreationTimestamp = sound.CreationTimestamp,

            };

            var tagAdapter = new TagAdapter(repository, resourceManager);
            tagAdapter.ObservablesToModel(sound.Tags, model.Tags);

            return model;
        }

        public SoundReferenceModel ObservableToModelReference(ObservableSound sound) {
            if(sound == null) {
                return null;
            }

            // References keep only the Id and the title's InvariantValue; only RefId is used when
            // resolving them again.
            return new SoundReferenceModel {
                RefId = sound.Id,
                RefTitle = sound.Title?.InvariantValue,
            };
        }
    }
}
