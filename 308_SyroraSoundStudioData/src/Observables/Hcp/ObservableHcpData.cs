/*
 * Keeps the clinician's preferences and four scene lists together in one EditableObject. Every
 * scalar setting is written through SetPropertyWithImpactOnDirty from the base class. The four
 * lists are created once in the constructor, exposed get-only and handed to the base through
 * TrackCollection. Callers can change what the lists contain but can never swap a list for another
 * instance.
 */
using System;
using ReactiveUI;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Observables.Hcp
{
    /// <summary>
    /// The clinician's settings and scene lists, as the program edits them.
    /// </summary>
    public sealed class ObservableHcpData : EditableObject
    {
        private bool showWelcomeScreen;
        private bool showSetupScreen;
        private bool autoplayScenes;
        private bool loopScenes;
        private string applicationCulture;
        private string defaultImportSoundsPath;
        private string contentCulture;
        private bool sceneListenerDirectedUp;
        private MeasurementUnits sceneUnits;
        private string windowState;

        /// <summary>
        /// Each list is created before it is passed to TrackCollection, and all four are passed. A
        /// list added later as another get-only property would need its own TrackCollection call
        /// here, or the base class would never be handed it.
        /// </summary>
        public ObservableHcpData()
        {
            FavoriteScenes = new ReactiveList<ObservableTimedSceneReference>();
            RecentScenes = new ReactiveList<ObservableTimedSceneReference>();
            SavedScenes = new ReactiveList<ObservableTimedSceneReference>();
            BeamingSettings = new ReactiveList<ObservableSceneBeamSettings>();
            TrackCollection(FavoriteScenes);
            TrackCollection(RecentScenes);
            TrackCollection(SavedScenes);
            TrackCollection(BeamingSettings);
        }

        /// <summary>
        /// FavoriteScenes, RecentScenes and SavedScenes share one element type. Nothing in this
        /// class stops the same scene from being referenced in several lists, each entry with its
        /// own LastAccessTime.
        /// </summary>
        public IReactiveList<ObservableTimedSceneReference> FavoriteScenes { get; }

        public IReactiveList<ObservableTimedSceneReference> RecentScenes { get; }

        public IReactiveList<ObservableTimedSceneReference> SavedScenes { get; }

        public IReactiveList<ObservableSceneBeamSettings> BeamingSettings { get; }

        public bool ShowWelcomeScreen
        {
            get { return showWelcomeScreen; }
            // The field is passed by ref so the base helper both stores the value and reacts to
            // the change; writing the field directly would skip that helper.
            set { this.SetPropertyWithImpactOnDirty(ref showWelcomeScreen, value); }
        }

        public bool ShowSetupScreen
        {
            get { return showSetupScreen; }
            set { this.SetPropertyWithImpactOnDirty(ref showSetupScreen, value); }
        }

        public bool AutoplayScenes
        {
            get { return autoplayScenes; }
            set { this.SetPropertyWithImpactOnDirty(ref autoplayScenes, value); }
        }

        public bool LoopScenes
        {
            get { return loopScenes; }
            set { this.SetPropertyWithImpactOnDirty(ref loopScenes, value); }
        }

        public string ApplicationCulture
        {
            get { return applicationCulture; }
            set { this.SetPropertyWithImpactOnDirty(ref applicationCulture, value); }
        }

        public string DefaultImportSoundsPath
        {
            get { return defaultImportSoundsPath; }
            set { this.SetPropertyWithImpactOnDirty(ref defaultImportSoundsPath, value); }
        }

        public string ContentCulture
        {
            get { return contentCulture; }
            set { this.SetPropertyWithImpactOnDirty(ref contentCulture, value); }
        }

        public bool SceneListenerDirectedUp
        {
            get { return sceneListenerDirectedUp; }
            set { this.SetPropertyWithImpactOnDirty(ref sceneListenerDirectedUp, value); }
        }

        public MeasurementUnits SceneUnits
        {
            get { return sceneUnits; }
            set { this.SetPropertyWithImpactOnDirty(ref sceneUnits, value); }
        }

        public string WindowState
        {
            get { return windowState; }
            set { this.SetPropertyWithImpactOnDirty(ref windowState, value); }
        }
    }
}
