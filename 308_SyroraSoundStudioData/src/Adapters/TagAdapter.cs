/*
 * Maps tags between stored models, references and observable tags, singly and for whole lists. A
 * reference is resolved against the repository's tags and turned into a new ObservableTag carrying
 * that tag's Id, Title and Class. Unlike the picture and sound adapters, a reference to an absent
 * tag throws instead of returning null. The list methods clear the target and then add one
 * converted item per source item, nulls included.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Adapters {
    internal sealed class TagAdapter : IAdapter<TagModel, ObservableTag> {

        private readonly IDataRepository repository;
        private readonly ILocalizedResourceProvider resourceManager;

        public TagAdapter([NotNull] IDataRepository repository, [NotNull] ILocalizedResourceProvider resourceManager) {
            this.repository = repository;
            this.resourceManager = resourceManager;
        }

        public ObservableTag ModelReferenceToObservable(TagReferenceModel tag) {
            if(tag == null) {
                return null;
            }

            var observable = this.repository.Tags.Get(tag.RefId);
            // The exception also propagates out of the list methods, so one unknown RefId aborts
            // the whole list conversion.
            if(observable == null) {
                // This could happen for eg. scenes that reference tags that are no longer in the tag list
                throw new Exception($"Cannot find referenced tag '{tag.RefId}', '{tag.RefTitle}'");
            }

            // A new object is built rather than returning the repository instance, so each
            // reference gets its own ObservableTag with the same Id.
            return new ObservableTag(observable.Id) {
                Title = observable.Title,
                Class = observable.Class
            };
        }

        public ObservableTag ModelToObservable(TagModel tag) {
            if(tag == null) {
                return null;
            }

            var resourceProvider = this.resourceManager.GetProviderForList(tag.Resources);

            return new ObservableTag(tag.Id) {
                Title = resourceProvider.GetUiLocalization("Title", tag.Title).ToEditable(),
                Class = tag.Class
            };
        }

        public TagReferenceModel ObservableToModelReference(ObservableTag tag) {
            if(tag == null) {
                return null;
            }

            // Only the Id and invariant title are stored; ModelReferenceToObservable later copies
            // Title and Class from the repository, not from the reference.
            return new TagReferenceModel {
                RefId = tag.Id,
                RefTitle = tag.Title?.InvariantValue,
            };
        }

        public TagModel ObservableToModel(ObservableTag tag) {
            if(tag == null) {
                return null;
            }

            return new TagModel {
                Id = tag.Id,
                Title = tag.Title?.Value,
                Class = tag.Class
            };
        }

        public void ModelReferencesToObservable(IList<TagReferenceModel> fromTags, IList<ObservableTag> toTags) {
            toTags.Clear();
            foreach(var tag in fromTags) {
                toTags.Add(this.ModelReferenceToObservable(tag));
            }
        }

        public void ModelsToObservable(IList<TagModel> fromTags, IList<ObservableTag> toTags) {
            toTags.Clear();
            foreach (var tag in fromTags) {
                toTags.Add(this.ModelToObservable(tag));
            }
        }

        /// <summary>
        /// The overload is picked by the target's element type: this one stores references, the
        /// next one stores full tag models.
        /// </summary>
        public void ObservablesToModel(IList<ObservableTag> fromTags, IList<TagReferenceModel> toTags) {
            toTags.Clear();
            foreach(var tag in fromTags) {
                toTags.Add(this.ObservableToModelReference(tag));
            }
        }

        public void ObservablesToModel(IList<ObservableTag> fromTags, IList<TagModel> toTags) {
            toTags.Clear();
            foreach (var tag in fromTags) {
                toTags.Add(this.ObservableToModel(tag));
            }
        }

    }
}
