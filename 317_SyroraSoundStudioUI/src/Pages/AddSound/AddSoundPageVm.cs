/*
 * Builds the add-sound page from two child view models, one collecting new sound files and one
 * editing stored sounds, and links them. On open it subscribes to the new-sounds part's
 * OnSoundAdded event, groups those events into 200 ms batches and passes each batch's sounds to
 * the edit part, then opens both children. Closing disposes that subscription before closing the
 * children, and only the new-sounds part decides whether the page may close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;

namespace Syrora.SoundStudio.UI.Pages.AddSound
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class AddSoundPageVm : LifetimeAwareViewModel
    {
        private readonly NewSoundsPartVm newSoundsPartVm;
        private readonly EditSoundsPartVm editSoundsPartVm;

        private IDisposable onSoundAddedSubscription;

        public AddSoundPageVm(NewSoundsPartVm newSoundsPartVm, EditSoundsPartVm editSoundsPartVm)
        {
            this.newSoundsPartVm = newSoundsPartVm;
            this.editSoundsPartVm = editSoundsPartVm;

            // Each child is wrapped in a presenter contract so the view can host it as a separate
            // region.
            NewSoundsViewModel = new ViewModelPresenterContract(newSoundsPartVm);
            EditSoundsViewModel = new ViewModelPresenterContract(editSoundsPartVm);
        }

        public ViewModelPresenterContract NewSoundsViewModel { get; }

        public ViewModelPresenterContract EditSoundsViewModel { get; }

        public bool HasNewSounds => newSoundsPartVm.HasNewSounds;

        public int NewSoundsCount => newSoundsPartVm.NewSounds.Count;

        public void ShowBrowseNewSoundsDialog()
        {
            newSoundsPartVm.BrowseNewSoundsCommand.Execute(null);
        }

        public override void OnOpen()
        {
            base.OnOpen();

            // Buffer gathers every sound added within each 200 ms window into one list, so
            // dropping many files reaches the edit part as a few batched AddSounds calls instead
            // of one call per file. ObserveOn uses the synchronization context current when OnOpen
            // runs, so batches are delivered on that thread.
            onSoundAddedSubscription = Observable
                .FromEventPattern<EventArgs<ObservableSound>>(
                    h => newSoundsPartVm.OnSoundAdded += h,
                    h => newSoundsPartVm.OnSoundAdded -= h)
                .Buffer(TimeSpan.FromMilliseconds(200))
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(OnSoundAdded);

            newSoundsPartVm.OnOpen();
            editSoundsPartVm.OnOpen();
        }

        public override Task<bool> CanClose()
        {
            // The edit part is not consulted, so only pending new files can block closing.
            return newSoundsPartVm.CanClose();
        }

        public override void OnClose()
        {
            base.OnClose();
            // Disposing detaches the event handler, and setting the field to null stops a repeated
            // OnClose from disposing it again; the next OnOpen creates a new subscription.
            onSoundAddedSubscription?.Dispose();
            onSoundAddedSubscription = null;

            newSoundsPartVm.OnClose();
            editSoundsPartVm.OnClose();
        }

        private void OnSoundAdded(IList<EventPattern<EventArgs<ObservableSound>>> e)
        {
            // Buffer emits a list for every window, including empty ones when nothing was added,
            // so empty batches are skipped here.
            if (e.Any())
            {
                editSoundsPartVm.AddSounds(e.Select(ev => ev.EventArgs.Value));
            }
        }
    }
}
