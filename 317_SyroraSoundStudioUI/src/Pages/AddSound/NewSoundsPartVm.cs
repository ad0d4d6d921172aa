/*
 * Takes sound file paths from a browse dialog or a drag-and-drop and wraps each one in a
 * SoundFileLogic made by the injected factory. Each item is listed in a thread-safe collection
 * while a ParallelProcessor converts and stores it. When an item finishes, or was canceled, the
 * stored model is announced through OnSoundAdded on the dispatcher thread. The item is then
 * flagged to fade out and removed four seconds later. Any collection change re-raises the derived
 * display properties, CanClose asks for confirmation while error-free items remain, and OnClose
 * cancels every item, empties the list and closes the processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using Syrora.SoundStudio.Concurrent;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Syrora.SoundStudio.UI.Pages.AddSound
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "ParallelProcessor.Close is already called in OnClose")]
    public class NewSoundsPartVm : LifetimeAwareViewModel
    {
        private readonly IDispatcher dispatcher;
        private readonly IFileOpenService fileOpenService;
        private readonly SoundFileLogic.Factory logic;
        private readonly IAddSoundDialogFactory dialogs;

        private readonly ThreadsafeSoundCollection newSounds;
        private readonly ParallelProcessor<SoundFileLogic, SoundFileLogic> newSoundProcessor;

        private bool isDragDropOverTarget;

        public NewSoundsPartVm(
            IDispatcher dispatcher,
            IFileOpenService fileOpenService,
            IAddSoundDialogFactory dialogs,
            SoundFileLogic.Factory logic)
        {
            this.dispatcher = dispatcher;
            this.fileOpenService = fileOpenService;
            this.logic = logic;
            this.dialogs = dialogs;

            // The enter and leave commands have no handlers of their own; the subscriptions below
            // only toggle IsDragDropOverTarget.
            DropFileEnterCommand = ReactiveCommand<object>.Create();
            DropFileLeaveCommand = ReactiveCommand<object>.Create();

            // Observable.Return(true) makes the command executable at all times.
            CancelAddSoundFileCommand =
                ReactiveCommand<object>.Create(
                    Observable.Return(true));
            CancelAddSoundFileCommand.Subscribe(OnCancelAddSoundFileCommand);

            DropFileCommand = ReactiveCommand<object>.Create(Observable.Return(true));
            DropFileCommand.Subscribe(OnDropFileCommand);

            BrowseNewSoundsCommand =
                ReactiveCommand<object>.Create(
                    Observable.Return(true));
            BrowseNewSoundsCommand.Subscribe(OnBrowseNewSoundsCommand);

            DropFileEnterCommand.Subscribe(_ => IsDragDropOverTarget = true);
            DropFileLeaveCommand.Subscribe(_ => IsDragDropOverTarget = false);

            newSounds = new ThreadsafeSoundCollection();
            // Four bound properties depend on the collection. NewSounds returns a new list copy on
            // every read, so the view refreshes only because of these notifications.
            newSounds.CollectionChanged +=
                delegate
                    {
                        this.RaisePropertyChanged(nameof(HasNewSounds));
                        this.RaisePropertyChanged(nameof(NewSounds));
                        this.RaisePropertyChanged(nameof(IsDragDropTargetVisible));
                        this.RaisePropertyChanged(nameof(NewFilesStatusText));
                    };

            // The delegate runs conversion and storage on the item itself and returns the same
            // instance, so AddNewFile can read its flags after awaiting.
            newSoundProcessor = new ParallelProcessor<SoundFileLogic, SoundFileLogic>(
                s =>
                {
                    s.ProcessSoundFile();
                    return s;
                },
                4);
        }

        public event EventHandler<EventArgs<ObservableSound>> OnSoundAdded;

        public string NewFilesStatusText
        {
            get
            {
                var statusSingular = SoundsResources.Current.AddSoundPageNewFilesStatusSingularText.Value;
                var statusPlural = SoundsResources.Current.AddSoundPageNewFilesStatusPluralText.Value;
                // The singular format is used only for exactly one item, so zero and three both
                // use the plural format with the count in place of {0}.
                return string.Format(newSounds.Count == 1 ? statusSingular : statusPlural, newSounds.Count);
            }
        }

        public bool HasNewSounds => newSounds.Any();

        public bool IsDragDropOverTarget
        {
            get => isDragDropOverTarget;
            set
            {
                // RaiseAndSetIfChanged notifies only on a real change, but IsDragDropTargetVisible
                // is always raised because it is derived from this flag.
                this.RaiseAndSetIfChanged(ref isDragDropOverTarget, value);
                this.RaisePropertyChanged(nameof(IsDragDropTargetVisible));
            }
        }

        public IList<ISoundFileVm> NewSounds => newSounds.OfType<ISoundFileVm>().ToList();

        /// <summary>
        /// The drop target shows when the list is empty or while a drag is over existing items;
        /// with 2 items and no drag it is hidden.
        /// </summary>
        public bool IsDragDropTargetVisible => !HasNewSounds || IsDragDropOverTarget;

        public ReactiveCommand<object> CancelAddSoundFileCommand { get; }

        public ReactiveCommand<object> DropFileEnterCommand { get; }

        public ReactiveCommand<object> DropFileLeaveCommand { get; }

        public ReactiveCommand<object> DropFileCommand { get; }

        public ReactiveCommand<object> BrowseNewSoundsCommand { get; }

        public override void OnClose()
        {
            // Error items report completion and the others have their conversion interrupted
            // before the list is emptied.
            foreach (var item in newSounds)
            {
                OnCancelAddSoundFileCommand(item);
            }

            // Removes the first item until none remain.
            while (newSounds.Count > 0)
            {
                newSounds.Remove(newSounds[0]);
            }

            newSoundProcessor.Close();
        }

        public override async Task<bool> CanClose()
        {
            // Failed items do not count, so 3 items with one failure show the dialog for 2; only
            // an OK result allows closing.
            var pending = newSounds.Count(s => !s.IsError);
            if (pending == 0)
            {
                return true;
            }

            var result = await dialogs.ShowClosePageDialog(pending);
            return result == DialogResult.OK;
        }

        private async void OnBrowseNewSoundsCommand(object param)
        {
            var files = fileOpenService.BrowseSoundFiles();
            // A dismissed dialog returns null or no files, and nothing happens.
            if (files == null || files.Length == 0)
            {
                return;
            }

            // Every file is started in descending path order, and the whole batch is awaited
            // together.
            await Task.WhenAll(
                files
                    .OrderByDescending(x => x)
                    .Select(AddNewFile));
        }

        private async void OnDropFileCommand(object array)
        {
            // The drop parameter must be a string array. The drag-over flag is cleared because the
            // drop ends the drag.
            var files = (string[])array;

            IsDragDropOverTarget = false;

            await Task.WhenAll(
                files
                    .OrderByDescending(x => x)
                    .Select(AddNewFile));
        }

        internal async Task AddNewFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            var sound = logic(path);

            // The item is listed before processing starts, so its progress is visible during
            // conversion.
            newSounds.Add(sound);

            await newSoundProcessor.ProcessItem(sound);

            // An item that ended in error is neither processed nor canceled, so it stays listed
            // until the user cancels it.
            if (!sound.IsProcessed && !sound.IsProcessCanceled)
            {
                return;
            }

            // Canceling is disabled before the item is reported and fades, so it cannot be
            // canceled during the 4000 ms before removal.
            sound.CanCancel = false;
            ProcessFileCompleted(sound);

            sound.IsFadeOut = true;
            await Task.Delay(4000);

            newSounds.Remove(sound);
        }

        internal void OnCancelAddSoundFileCommand(object item)
        {
            var sound = (SoundFileLogic)item;

            // Failed items have already finished processing, so completion is reported; for the
            // others, CancelProcess breaks the running conversion.
            if (sound.IsError)
            {
                ProcessFileCompleted(sound);
            }
            else
            {
                sound.CancelProcess();
            }

            newSounds.Remove(sound);
        }

        private void ProcessFileCompleted(SoundFileLogic sound)
        {
            // When called from another thread, such as after the processor's await, the method
            // re-posts itself with the same sound, so the event is raised on the dispatcher's
            // thread.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch(ProcessFileCompleted, sound); 
                return;
            }

            // Model is set only when storage succeeded, so canceled or failed items raise no
            // event.
            if (sound.Model != null)
            {
                OnSoundAdded?.Invoke(this, new EventArgs<ObservableSound>(sound.Model));
            }
        }
    }
}
