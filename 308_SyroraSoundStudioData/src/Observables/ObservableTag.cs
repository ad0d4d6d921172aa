using System;

using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;

using ReactiveUI;

namespace Syrora.SoundStudio.Data.Observables
{
    [System.Diagnostics.DebuggerDisplay("Title = {Title.Value}, Id = {Id}")]
    public sealed class ObservableTag : EditableObject, IDataRepositoryObject
    {
        private readonly Guid id;

        private IEditableLocalized<string> title;
        private TagClass @class;
        
        public ObservableTag()
        {
            id = Guid.NewGuid();
        }

        public ObservableTag(Guid id)
        {
            this.id = id;
        }

        public Guid Id => id;

        public IEditableLocalized<string> Title
        {
            get { return title; }
            set { this.SetPropertyWithImpactOnDirty(ref title, value); }
        }

        public TagClass Class
        {
            get { return @class; }
            set { this.SetPropertyWithImpactOnDirty(ref @class, value); }
        }

        /// <summary>
        /// Keeps the same id, so the clone equals the source. Fields are set directly, so the clone
        /// starts clean. The title is wrapped in a new editable value, so editing the clone's title
        /// leaves the source's title unchanged.
        /// </summary>
        public IDataRepositoryObject CloneDeep()
        {
            return new ObservableTag(id)
            {
                title = title?.ToEditable(),
                @class = @class,
            };
        }

        /// <summary>
        /// Equality and hash use only the id, so tags with different titles or classes but the same
        /// id are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var tag = obj as ObservableTag;

            if (tag == null)
            {
                return false;
            }

            return id.Equals(tag.id);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }
}
