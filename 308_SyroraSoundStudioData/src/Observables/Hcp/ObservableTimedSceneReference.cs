using System;

namespace Syrora.SoundStudio.Data.Observables.Hcp
{
    /// <summary>
    /// A scene in one of the clinician's lists, with the time it was last used.
    /// </summary>
    public sealed class ObservableTimedSceneReference : EditableObject
    {
        private DateTime lastAccessTime;

        public ObservableTimedSceneReference(ObservableScene scene)
            : this(scene, DateTime.Now)
        {
        }

        public ObservableTimedSceneReference(ObservableScene scene, DateTime lastAccessTime)
        {
            Scene = scene;
            this.lastAccessTime = lastAccessTime;
        }

        public ObservableScene Scene { get; }

        public DateTime LastAccessTime
        {
            get { return lastAccessTime; }
            set { this.SetPropertyWithImpactOnDirty(ref lastAccessTime, value); }
        }
    }
}
