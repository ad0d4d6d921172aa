using System;

namespace Syrora.SoundStudio.Integration
{
    public interface IApplicationState
    {
        /// <summary>
        ///     Signifies whether anything has been changed since last save attempt
        /// </summary>
        bool HasAnyUnsavedChanges { get; }

        /// <summary>
        ///     Signifies whether a fit kit has been connected to Sound Studio
        ///     It doesn't guarantee that the fitkit responded correctly!
        /// </summary>
        bool IsPlayingAvailable { get; }

        /// <summary>
        ///     Signifies whether a scene is opened
        /// </summary>
        bool IsAnySceneOpened { get; }

        /// <summary>
        /// True while playback runs; pausing or stopping clears it.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        ///     Gets scene opened in Sound Studio. Null might be returned if nothing is opened
        /// </summary>
        Data.Observables.ObservableScene CurrentScene { get; }

        void LoadBrandTheme(Uri uri);

        void OpenNewScene();

        void ChangeMasterVolume(double volume);

        /// <summary>
        /// Pass informGenie false when the command came from the fitting software, so it is not
        /// echoed back.
        /// </summary>
        void Play(bool informGenie);

        void Pause(bool informGenie);

        void Stop(bool informGenie);

        /// <summary>
        /// The id may name either a sound or a scene.
        /// </summary>
        void PlaySoundOrScene(Guid soundOrSceneId);

        /// <summary>
        /// Expects a culture name string, as given on the command line.
        /// </summary>
        void ChangeCulture(string cultureName);
    }
}
