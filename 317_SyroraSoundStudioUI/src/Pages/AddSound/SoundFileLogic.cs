/*
 * Handles one file being added. It converts the source to wave format in a temporary file and then
 * stores it through the sound service. Progress, duration, error and cancel state are exposed as
 * bindable properties. ProcessSoundFile is the entry point: it runs conversion, then storage,
 * turns any exception into a localized error text, and in every case runs Cleanup to delete the
 * temporary file. CanCancel is recomputed whenever IsProcessed or Error changes.
 */
using Syrora.SoundStudio.Concurrent;
using Syrora.SoundStudio.Data;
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
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class SoundFileLogic : ReactiveObject, ISoundFileVm, ISoundFileDm
    {
        private static readonly Logger<SoundFileLogic> Logger = new NLogLogger<SoundFileLogic>();

        private readonly ISoundFileConverter converter;
        private readonly IFileSystemService files;
        private readonly ISoundService service;
        private readonly string filePath;
        private string tempFilePath;
        private double progress;
        private string fileName;
        private string duration;
        private bool isProcessCanceled;
        private bool isProcessed;
        private string error;
        private bool isFadeOut;
        private bool canCancel = true;

        public SoundFileLogic(string filePath, ISoundFileConverter converter, IFileSystemService files, ISoundService service)
        {
            this.filePath = Validate.ArgumentIsNotNullOrWhiteSpace(filePath, "filePath");
            this.files = files;
            this.converter = converter;
            this.service = service;
            // The weak handler subscribes to the converter's OnProgress event without the
            // converter holding a strong reference to this item.
            WeakEventManager<ISoundFileConverter, EventArgs<int>>.AddHandler(this.converter, "OnProgress", OnConverterProgress);
            fileName = files.GetFileName(filePath);
            // The title is the file name without its extension, cut to its first 100 characters,
            // so a 150-character name keeps 100.
            Title = new string(files.GetFileNameWithoutExtension(filePath).Take(100).ToArray());
        }

        public double Progress
        {
            get { return progress; }
            set { this.RaiseAndSetIfChanged(ref progress, value); }
        }

        public string FileName
        {
            get { return fileName; }
            set { this.RaiseAndSetIfChanged(ref fileName, value); }
        }

        public bool IsFadeOut
        {
            get { return isFadeOut; }
            set { this.RaiseAndSetIfChanged(ref isFadeOut, value); }
        }

        public string Title { get; }

        public string Duration
        {
            get { return duration; }
        }

        public ObservableSound Model { get; private set; }

        public bool IsProcessCanceled
        {
            get { return isProcessCanceled; }
            set { this.RaiseAndSetIfChanged(ref isProcessCanceled, value); }
        }

        public bool IsProcessed
        {
            get { return isProcessed; }
            set
            {
                // This uses the incoming value before the field is stored. A processed item
                // without an error becomes non-cancelable, and an item with an error stays
                // cancelable.
                CanCancel = IsError || !value;
                this.RaiseAndSetIfChanged(ref isProcessed, value);
            }
        }

        public string Error
        {
            get { return error; }
            set
            {
                // Returning early on an equal value avoids recomputing CanCancel and raising
                // IsError again.
                if (error == value) { return; }
                // A non-blank error makes the item cancelable so the user can dismiss it; clearing
                // the error leaves it cancelable only while it is unprocessed.
                CanCancel = !string.IsNullOrWhiteSpace(value) || !IsProcessed;
                this.RaiseAndSetIfChanged(ref error, value);
                // IsError is derived from Error and has no setter, so it is raised here.
                this.RaisePropertyChanged(nameof(IsError));
            }
        }

        public bool IsError => !string.IsNullOrWhiteSpace(Error);

        public bool CanCancel
        {
            get { return canCancel; }
            set { this.RaiseAndSetIfChanged(ref canCancel, value); }
        }

        public bool IsDisposed { get; private set; }

        public Stream GetSoundStream()
        {
            // The stream can be opened only while the temporary file exists; after Cleanup deletes
            // it, this returns null.
            return files.FileExists(tempFilePath) ? files.OpenRead(tempFilePath) : null;
        }

        public void CancelProcess()
        {
            IsProcessCanceled = true;
            // The flag is set before Break so that ProcessFile sees it when conversion returns and
            // does not mark the item processed.
            converter.Break();
        }

        public void Cleanup()
        {
            // The delete is skipped when no temporary path was assigned, but IsDisposed is set in
            // both cases.
            if (!string.IsNullOrWhiteSpace(tempFilePath))
            {
                files.FileDelete(tempFilePath);
            }

            IsDisposed = true;
        }

        public void ProcessSoundFile()
        {
            try
            {
                ProcessFile();
                // A conversion error skips storage, and the finally block still cleans up.
                if (IsError)
                {
                    return;
                }

                ProcessStore();
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Error processing {filePath} file");
                // The exception details are logged, and only a generic localized message is shown
                // as the error.
                Error = SoundsResources.Current.AddSoundPageNewSoundFileProcessingErrorText.Value;
            }
            finally
            {
                Cleanup();
            }
        }

        private void OnConverterProgress(object sender, EventArgs<int> e)
        {
            if (e == null)
            {
                return;
            }

            Progress = e.Value;
        }

        private void ProcessStore()
        {
            try
            {
                // Canceled or failed conversions never set IsProcessed, so nothing is stored and
                // Model stays null.
                if (!IsProcessed)
                {
                    return;
                }

                Model = service.StoreSound(this);
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Error storing {filePath} file");
                Error = SoundsResources.Current.AddSoundPageNewSoundFileStoringErrorText.Value;
            }
        }

        private void ProcessFile()
        {
            // A new temporary path receives the converter's output on each run.
            tempFilePath = files.GetTempFileName();

            var result = converter.ToWaveFormat(filePath, tempFilePath);

            if (result.HasErrors)
            {
                // A converter error becomes Error, and IsProcessed stays false.
                Error = result.ErrorMessage;
                return;
            }

            duration = result.Duration;
            // Duration has no setter, so its change notification is raised by hand.
            this.RaisePropertyChanged(nameof(Duration));

            // Cancellation is checked only after conversion returns, so a canceled item keeps its
            // duration but is not marked processed.
            if (isProcessCanceled)
            {
                return;
            }

            IsProcessed = true;
        }

        /// <summary>
        /// Lets callers create an instance from a path alone, with the other constructor arguments
        /// supplied by the factory's provider.
        /// </summary>
        public delegate SoundFileLogic Factory(string filePath);
    }
}
