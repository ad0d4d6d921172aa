/*
 * Wraps a stored ObservableSound for the edit list. It keeps a local editable copy of the title
 * and tracks a view state (default, editing or deleted), playback, a duplicate flag and a fade-in
 * flag that clears itself. Title edits stay local until ApplyChanges writes them to the sound, and
 * CancelChanges restores the title from the sound.
 */
using System;
using System.Timers;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.AddSound
{
    public sealed class UserSoundVm : ReactiveObject
    {
        private string title;
        private UserSoundState state;
        private bool isFadeIn;
        private bool isDuplicated;
        private bool isPlaying;

        public UserSoundVm(ObservableSound sound)
        {
            Sound = sound;
            // The title is copied, so editing it does not change the sound until ApplyChanges.
            title = sound.Title.Value;
            state = UserSoundState.Default;
        }

        public Guid Id => Sound.Id;

        public string Title
        {
            get { return title; }
            set { this.RaiseAndSetIfChanged(ref title, value); }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
            set { this.RaiseAndSetIfChanged(ref isPlaying, value); }
        }

        /// <summary>
        /// Joins the localized tooltip text and the creation timestamp after a leading space.
        /// </summary>
        public string CreationTimestamp => $" {SoundsResources.Current.AddSoundPageSoundToolTip.Value} {Sound.CreationTimestamp}";

        /// <summary>
        /// ToShortDateString formats the date with the current culture.
        /// </summary>
        public string CreationDay => Sound.CreationTimestamp.ToShortDateString();

        public string Duration => Sound.Duration;

        public UserSoundState State
        {
            get { return state; }
            private set { this.RaiseAndSetIfChanged(ref state, value); }
        }

        public bool IsFadeIn
        {
            get { return isFadeIn; }
            set
            {
                // Setting the flag to true starts a one-shot 4000 ms timer that sets it back to
                // false. Elapsed runs on a thread-pool thread, so that reset's notification comes
                // from there.
                if (value)
                {
                    var t = new Timer(4000);
                    t.AutoReset = false;
                    t.Elapsed += (o, args) => { IsFadeIn = false; };
                    t.Enabled = true;
                }

                this.RaiseAndSetIfChanged(ref isFadeIn, value);
            }
        }

        public bool IsDuplicated
        {
            get { return isDuplicated; }
            set { this.RaiseAndSetIfChanged(ref isDuplicated, value); }
        }

        public ObservableSound Sound { get; }

        public bool IsDeleted { get; private set; }

        public void ApplyChanges()
        {
            // The edited title is written back as a constant localized value converted to its
            // editable form.
            Sound.Title = new ConstantLocalized<string>(Title).ToEditable();
        }

        public void CancelChanges()
        {
            // Clears the duplicate mark and restores the title from the sound, dropping unapplied
            // edits.
            IsDuplicated = false;
            Title = Sound.Title.Value;
        }

        public void SetAsDeleted()
        {
            State = UserSoundState.Deleted;
            // Marking a sound deleted also clears its playing indicator.
            IsPlaying = false;
            IsDeleted = true;
        }

        public void SetAsDefault()
        {
            State = UserSoundState.Default;
            // Restoring clears the deleted flag but leaves IsPlaying unchanged.
            IsDeleted = false;
        }

        public void SetAsEdition()
        {
            // Only the state changes here; IsDeleted is left as it is.
            State = UserSoundState.Editing;
        }
    }
}
