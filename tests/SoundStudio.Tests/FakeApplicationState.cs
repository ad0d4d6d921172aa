/*
 * Implements the application state by appending one text line per call to Calls, written as the
 * method name and its argument, so tests can assert with plain string matches. The state
 * properties report no unsaved changes and playing as available, and derive the scene state from
 * CurrentScene.
 */
using System;
using System.Collections.Generic;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Integration;

namespace SoundStudio.Tests
{
    /// <summary>
    /// Records what the integrators ask of the program's window (the shell's ApplicationState is WPF).
    /// </summary>
    internal sealed class FakeApplicationState : IApplicationState
    {
        public List<string> Calls { get; } = new List<string>();

        public bool HasAnyUnsavedChanges => false;

        public bool IsPlayingAvailable => true;

        public bool IsAnySceneOpened => CurrentScene != null;

        public bool IsPlaying => CurrentScene?.IsPlaying ?? false;

        public ObservableScene CurrentScene { get; set; }

        public void LoadBrandTheme(Uri uri) => Add("LoadBrandTheme " + uri);

        public void OpenNewScene() => Add("OpenNewScene");

        /// <summary>
        /// The invariant culture fixes the decimal point, so a test can match "ChangeMasterVolume
        /// 0.4" under any machine locale.
        /// </summary>
        public void ChangeMasterVolume(double volume) => Add("ChangeMasterVolume " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void Play(bool informGenie) => Add("Play " + informGenie);

        public void Pause(bool informGenie) => Add("Pause " + informGenie);

        public void Stop(bool informGenie) => Add("Stop " + informGenie);

        public void PlaySoundOrScene(Guid soundOrSceneId) => Add("PlaySoundOrScene " + soundOrSceneId);

        public void ChangeCulture(string cultureName) => Add("ChangeCulture " + cultureName);

        private void Add(string call)
        {
            // Adds take a lock on the list because calls can arrive on threads other than the
            // test's.
            lock (Calls)
            {
                Calls.Add(call);
            }
        }
    }
}
