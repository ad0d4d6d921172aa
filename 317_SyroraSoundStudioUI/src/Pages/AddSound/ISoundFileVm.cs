/*
 * Declares what a view model for one sound file offers: progress, fade-out, title and duration,
 * the ObservableSound model, error, cancel and processed flags, and calls to read the sound
 * stream, process the file, cancel the processing and clean up.
 */
using Syrora.SoundStudio.Concurrent;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Helpers;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Player.Internal;
using Syrora.SoundStudio.Registration;
using ReactiveUI;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Syrora.SoundStudio.UI.Pages.AddSound
{
    public interface ISoundFileVm
    {
        double Progress { get; set; }

        string FileName { get; set; }

        bool IsFadeOut { get; set; }

        string Title { get; }

        string Duration { get; }

        ObservableSound Model { get; }

        bool IsProcessCanceled { get; set; }

        bool IsProcessed { get; set; }

        string Error { get; set; }

        /// <summary>
        /// IsError and IsDisposed are get-only, unlike Error and the other flags, which callers may
        /// also set.
        /// </summary>
        bool IsError { get; }

        bool CanCancel { get; set; }

        bool IsDisposed { get; }

        Stream GetSoundStream();

        void CancelProcess();

        void Cleanup();

        void ProcessSoundFile();

    }
}
