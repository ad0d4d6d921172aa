/*
 * Editable picture record with an id and a localized title, image URI and thumbnail URI, each set
 * through the dirty-tracking setter.
 */
using System;

using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Data.Observables
{
    public sealed class ObservablePicture : EditableObject, IDataRepositoryObject
    {
        private Guid id;
        private IEditableLocalized<string> title;
        private IEditableLocalized<Uri> resourceUri;
        private IEditableLocalized<Uri> thumbnailResourceUri;

        public ObservablePicture()
        {
            // Assigned while change tracking is still off, so a new picture starts clean.
            Id = Guid.NewGuid();
        }

        public Guid Id
        {
            get { return id; }
            set { this.SetPropertyWithImpactOnDirty(ref id, value); }
        }

        public IEditableLocalized<string> Title
        {
            get { return title; }
            set { this.SetPropertyWithImpactOnDirty(ref title, value); }
        }

        public IEditableLocalized<Uri> ResourceUri
        {
            get { return resourceUri; }
            set { this.SetPropertyWithImpactOnDirty(ref resourceUri, value); }
        }

        public IEditableLocalized<Uri> ThumbnailResourceUri
        {
            get { return thumbnailResourceUri; }
            set { this.SetPropertyWithImpactOnDirty(ref thumbnailResourceUri, value); }
        }

        public bool IsFiller { get; set; }
        /// <summary>
        /// Copies fields directly, so the clone keeps the source's id and shares the same localized
        /// objects. It starts clean and registers none of them for dirty tracking. IsFiller is not
        /// copied and stays false.
        /// </summary>
        public IDataRepositoryObject CloneDeep()
        {
            return new ObservablePicture
            {
                id = id,
                title = title,
                resourceUri = resourceUri,
                thumbnailResourceUri = thumbnailResourceUri,
            };
        }
    }
}
