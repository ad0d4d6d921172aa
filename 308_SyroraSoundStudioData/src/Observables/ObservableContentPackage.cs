/*
 * Editable content package holding an id, title, version, preset flag and lists of scenes, sounds
 * and tags. The lists are created and registered for dirty tracking in the constructor. Adding or
 * removing items, or an item reporting IsDirty, then marks the package dirty or re-raises its
 * IsDirty.
 */
using System;

using ReactiveUI;

namespace Syrora.SoundStudio.Data.Observables
{
    public sealed class ObservableContentPackage : EditableObject
    {
        #region Private fields

        private readonly IReactiveList<ObservableScene> scenes;
        private readonly IReactiveList<ObservableSound> sounds;
        private readonly IReactiveList<ObservableTag> tags;

        private Guid id;
        private string title;
        private long version;
        private bool isPreset;

        #endregion

        /// <summary>
        /// The lists are readonly and have no setters, so this single registration covers them for
        /// the object's lifetime.
        /// </summary>
        public ObservableContentPackage()
        {
            scenes = new ReactiveList<ObservableScene>();
            TrackCollection(scenes);
            sounds = new ReactiveList<ObservableSound>();
            TrackCollection(sounds);
            tags = new ReactiveList<ObservableTag>();
            TrackCollection(tags);
        }

        #region Public properties
        /// <summary>
        /// Id starts as Guid.Empty, since nothing here assigns a new one.
        /// </summary>
        public Guid Id
        {
            get { return id; }
            set { this.SetPropertyWithImpactOnDirty(ref id, value); }
        }

        public IReactiveList<ObservableScene> Scenes => scenes;

        public IReactiveList<ObservableSound> Sounds => sounds;

        public IReactiveList<ObservableTag> Tags => tags;

        public string Title
        {
            get { return title; }
            set { this.SetPropertyWithImpactOnDirty(ref title, value); }
        }

        public long Version
        {
            get { return version; }
            set { this.SetPropertyWithImpactOnDirty(ref version, value); }
        }

        public bool IsPreset
        {
            get { return isPreset; }
            set { this.SetPropertyWithImpactOnDirty(ref isPreset, value); }
        }

        #endregion
    }
}
