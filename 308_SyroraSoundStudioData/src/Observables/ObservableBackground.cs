namespace Syrora.SoundStudio.Data.Observables
{
    using System;
    using Localization;
    using Model;

    /// <summary>
    /// The observable background.
    /// </summary>
    public sealed class ObservableBackground : EditableObject, IDataRepositoryObject
    {
        private Guid id;

        private IEditableLocalized<string> title;

        private Reverberation reverberation;

        private SoundSymbol symbol;

        private ObservableSound sound;

        /// <summary>
        /// Gets or sets the ID, which uniquely identifies the background.
        /// </summary>
        public Guid Id
        {
            get
            {
                return this.id;
            }

            set
            {
                // Every setter here goes through SetPropertyWithImpactOnDirty, so an edit of any
                // property affects the dirty state.
                this.SetPropertyWithImpactOnDirty(ref id, value, nameof(Id));
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public IEditableLocalized<string> Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.SetPropertyWithImpactOnDirty(ref title, value, nameof(Title));
            }
        }

        /// <summary>
        /// Gets or sets the reverberation.
        /// </summary>
        public Reverberation Reverberation
        {
            get
            {
                return this.reverberation;
            }

            set
            {
                this.SetPropertyWithImpactOnDirty(ref reverberation, value, nameof(Reverberation));
            }
        }

        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        public SoundSymbol Symbol
        {
            get
            {
                return this.symbol;
            }

            set
            {
                this.SetPropertyWithImpactOnDirty(ref symbol, value, nameof(Symbol));
            }
        }

        /// <summary>
        /// Gets or sets the sound.
        /// </summary>
        public ObservableSound Sound
        {
            get
            {
                return this.sound;
            }

            set
            {
                this.SetPropertyWithImpactOnDirty(ref sound, value, nameof(Sound));
            }
        }
    }
}
