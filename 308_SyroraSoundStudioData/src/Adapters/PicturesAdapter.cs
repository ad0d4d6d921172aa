/*
 * Maps pictures between stored models, lightweight references and observable pictures. A reference
 * resolves by RefId to the instance the repository already holds, so owners share that object
 * rather than getting a new one. A full model becomes a new observable with localized title and
 * URIs. The isPreset flag given at construction decides how stored paths are prefixed on load, and
 * saving strips the prefix again with UriHelpers.GetPath.
 */
using JetBrains.Annotations;

using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Data.Utils;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Adapters {
    internal sealed class PicturesAdapter
        : IAdapter<PictureModel, ObservablePicture> {

        private static readonly Logger<PicturesAdapter> Logger = new NLogLogger<PicturesAdapter>();

        private readonly IDataRepository repository;
        private readonly ILocalizedResourceProvider resourceManager;
        /// <summary>
        /// Passed to UriHelpers.ToPrefixedUri for each URI this adapter loads; it plays no part in
        /// saving.
        /// </summary>
        private readonly bool isPreset;

        public PicturesAdapter([NotNull] IDataRepository repository,
            [NotNull] ILocalizedResourceProvider resourceManager, bool isPreset) {
            this.repository = repository;
            this.resourceManager = resourceManager;
            this.isPreset = isPreset;
        }

        public ObservablePicture ModelReferenceToObservable(PictureReferenceModel picture) {
            if(picture == null) {
                return null;
            }

            // A missing picture is only logged at debug level and null is returned, so a dangling
            // reference leaves the owner without a picture instead of failing the load.
            var observablePicture = repository.Pictures.Get(picture.RefId);

            if(observablePicture == null) {
                Logger.Debug("PicturesAdapter.ModelReferenceToObservable",
                    $"{picture.RefTitle} ({picture.RefId})");
            }

            return observablePicture;
        }

        public ObservablePicture ModelToObservable(PictureModel picture) {
            if(picture == null) {
                return null;
            }
            
            // The model's Resources list supplies localized values looked up by property name
            // (Title, ResourceUri, ThumbnailResourceUri), with the plain model field passed
            // alongside each key.
            var resource = resourceManager.GetProviderForList(picture.Resources);
            
            // Both URIs get the prefix by deriving from the localized value rather than by
            // changing the stored string, and ObservableToModel removes it again with GetPath.
            return new ObservablePicture {
                Id = picture.Id,
                Title = resource.GetUiLocalization("Title", picture.Title).ToEditable(),
                ResourceUri = resource
                    .GetContentLocalization("ResourceUri", picture.ResourceUri)
                    .ToDeriveLocalized(s => UriHelpers.ToPrefixedUri(s, isPreset))
                    .ToEditable(),
                ThumbnailResourceUri = resource
                    .GetContentLocalization("ThumbnailResourceUri", picture.ThumbnailResourceUri)
                    .ToDeriveLocalized(s => UriHelpers.ToPrefixedUri(s, isPreset))
                    .ToEditable(),
                IsFiller = picture.IsFiller
            };
        }
        
        public PictureModel ObservableToModel(ObservablePicture picture) {
            if(picture == null) {
                return null;
            }

            // Saving is the reverse of loading: the Value of each editable field is written,
            // GetPath undoes the prefix added on load, and a null Title object gives a null model
            // title.
            return new PictureModel {
                Id = picture.Id,
                Title = picture.Title?.Value,
                ResourceUri = UriHelpers.GetPath(picture.ResourceUri?.Value),
                ThumbnailResourceUri = UriHelpers.GetPath(picture.ThumbnailResourceUri?.Value),
                IsFiller = picture.IsFiller,
            };
        }

        public PictureReferenceModel ObservableToModelReference(ObservablePicture picture) {
            if(picture == null) {
                return null;
            }

            // A reference keeps only the Id and the title's InvariantValue;
            // ModelReferenceToObservable later resolves it by RefId alone and uses RefTitle only
            // in its log message.
            return new PictureReferenceModel {
                RefId = picture.Id,
                RefTitle = picture.Title?.InvariantValue,
            };
        }
    }
}
