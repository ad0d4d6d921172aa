/*
 * Builds the sound library from the category service. The categories are sorted by title, with the
 * user-sounds category added, and a flat list of distinct sounds is filtered by title or tag
 * through FilterText. Content is built on the dispatcher thread during construction; each OnOpen
 * asks the service to update the user category and the flat list in place. Filter text is logged
 * once typing has paused for a second. Dispose disposes every item reached through the categories.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Data;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Observables;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Contracts.Services;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class SoundLibraryVm : LifetimeAwareViewModel, IDisposable
    {
        private readonly ISoundCategoryService soundCategoryService;
        private readonly IUserTrackingInfo userInfo;
        private readonly IDispatcher dispatcher;
        private static readonly Logger<SoundLibraryVm> Logger = new NLogLogger<SoundLibraryVm>();
        private readonly CustomStringComparer titleComparer;
        private readonly SoundCategoryVmComparer categoryComparer;

        private string filterText;

        private ObservableCollection<SoundItemVm> allSounds;
        private ICollectionView filteredSounds;
        private ICollectionView categories;
        private SoundCategoryVm userSounds;

        public SoundLibraryVm(ISoundCategoryService soundCategoryService, ICurrentCultureManager currentCultureManager, IUserTrackingInfo userInfo, IDispatcher dispatcher)
        {
            this.soundCategoryService = soundCategoryService;
            this.userInfo = userInfo;
            this.dispatcher = dispatcher;

            // Throttle drops the intermediate values while typing continues and logs only the text
            // that stays unchanged for one second.
            this.ObservePropertyChange()
                .Where(args => args.PropertyName == nameof(FilterText))
                .Throttle(TimeSpan.FromSeconds(1))
                .Subscribe(_ => Logger.TraceUser(this.userInfo.UserId, "Sound search", FilterText, "UserActivity"));

            titleComparer = new CustomStringComparer(currentCultureManager.UiCulture, true, false);
            categoryComparer = new SoundCategoryVmComparer(titleComparer);

            FilterClearCommand = new RelayCommand(OnFilterClearCommand);

            InitializeLibraryContent();
        }

        public ICollectionView Categories
        {
            get
            {
                return categories;
            }

            private set
            {
                this.RaiseAndSetIfChanged(ref categories, value);
            }
        }

        public ICollectionView FilteredSounds
        {
            get
            {
                return filteredSounds;
            }

            private set
            {
                this.RaiseAndSetIfChanged(ref filteredSounds, value);
            }
        }

        public string FilterText
        {
            get
            {
                return filterText;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref filterText, value);
                this.RaisePropertyChanged(nameof(FilterIsEmpty));
                // A new filter captures the current text, and Refresh re-runs it over every sound
                // in the view.
                filteredSounds.Filter = s => SearchFilter(s, titleComparer, value);
                filteredSounds.Refresh();
            }
        }

        public bool FilterIsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(filterText);
            }
        }

        public RelayCommand FilterClearCommand { get; }

        private static bool SearchFilter(object item, CustomStringComparer comparer, string searchText)
        {
            var sound = item as SoundItemVm;

            if (sound == null)
            {
                return false;
            }

            // A sound matches when the comparer finds the text in its title or in the title of any
            // of its tags; items that are not sounds never match.
            return comparer.Contains(sound.Title.Value, searchText) || sound.Tags.Any(t => comparer.Contains(t.Title.Value, searchText));
        }

        private void OnFilterClearCommand()
        {
            FilterText = "";
        }

        public void StopAnyPlayingSound()
        {
            // SingleOrDefault expects at most one playing sound in the list.
            SoundItemVm playingSound = allSounds.SingleOrDefault(s => s.IsPlaying);
            if (playingSound != null)
            {
                playingSound.IsPlaying = false;
            }
        }

        private void InitializeLibraryContent()
        {
            // The collection views belong to the dispatcher thread, so a call from another thread
            // is re-queued there and returns.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch(InitializeLibraryContent);
                return;
            }

            userSounds = soundCategoryService.GetUserSounds();

            // The user category is appended to the preset ones, and categoryComparer sorts them
            // all in the view.
            var allCategories = soundCategoryService.GetCategorizedPresetSounds().Concat(new[] { userSounds }).ToArray();
            var cm = new ListCollectionView(allCategories) { CustomSort = categoryComparer };
            // Clears the current position so the view starts with no category selected.
            cm.MoveCurrentTo(null);
            Categories = cm;

            // Distinct keeps a sound that appears in several categories only once; the order uses
            // OrderBy's default comparison of title values, not titleComparer.
            allSounds = new ObservableCollection<SoundItemVm>(allCategories.SelectMany(c => c.Items).Distinct().OrderBy(s => s.Title.Value).ToArray());
            // The default view is the one whose Filter FilterText sets.
            FilteredSounds = CollectionViewSource.GetDefaultView(allSounds);
        }

        private void UpdateLibraryContent()
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch(UpdateLibraryContent);
                return;
            }

            // The existing instances are passed in so the views already built on them stay bound.
            soundCategoryService.UpdateUserSounds(userSounds);
            soundCategoryService.UpdateAllSoundList(allSounds);
        }

        public override void OnOpen()
        {
            base.OnOpen();
            UpdateLibraryContent();
        }

        public void Dispose()
        {
            var items = Categories.Cast<SoundCategoryVm>().SelectMany(c => c.Items);
            foreach(var soundItemVm in items)
            {
                soundItemVm.Dispose();
            }
        }
    }
}
