/*
 * Turns the text typed into the search box into a sorted, filtered list of scene items. Every
 * change to SearchText feeds two reactive pipelines: one opens or closes the results at once, and
 * the other runs Search after typing pauses. Both publish their values on the UI thread through
 * ObservableAsPropertyHelper fields. Search builds a new item view model for every stored scene,
 * sorted by title, then keeps those whose title or tag titles contain the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Pages.Scenes;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Panes.Scenes
{
    /// <summary>
    /// Search pane view model.
    /// </summary>
    [Component]
    public sealed class SearchPaneVm : PaneViewModel
    {
        /// <summary>
        /// Source of the scenes that Search reads in full on each run.
        /// </summary>
        private readonly IUnifiedDataRepository storage;
        private readonly ICurrentCultureManager currentCultureManager;
        private readonly IUserTrackingInfo userInfo;
        private readonly SceneListItemVm.Factory sceneItemFactory;

        /// <summary>
        /// Set from the first pipeline: true while SearchText is non-empty.
        /// </summary>
        private readonly ObservableAsPropertyHelper<bool> isResultsOpen;
        /// <summary>
        /// Set from the second pipeline: the latest Search result.
        /// </summary>
        private readonly ObservableAsPropertyHelper<IEnumerable<SceneListItemVm>> foundScenes;

        /// <summary>
        /// Logger instance.
        /// </summary>
        private static readonly Logger<SearchPaneVm> Logger = new NLogLogger<SearchPaneVm>();

        /// <summary>
        /// Backing field for SearchText; its changes drive both pipelines.
        /// </summary>
        private string searchText;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPaneVm"/> class.
        /// </summary>
        /// <param name="storage">Unified data repository.</param>
        /// <param name="sceneItemFactory">Scene list item view model factory.</param>
        /// <param name="currentCultureManager">Current culture manager.</param>
        /// <param name="userInfo">User info provider.</param>
        public SearchPaneVm(
            IUnifiedDataRepository storage, 
            SceneListItemVm.Factory sceneItemFactory,
            ICurrentCultureManager currentCultureManager,
            IUserTrackingInfo userInfo)
        {
            this.storage = storage;
            this.currentCultureManager = currentCultureManager;
            this.userInfo = userInfo;
            this.sceneItemFactory = sceneItemFactory;
            
            // Not throttled, so the results open or close on the first keystroke, before any
            // search result arrives.
            this.WhenAnyValue(s => s.SearchText)
                .Select(v => !string.IsNullOrEmpty(v))
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToProperty(this, vm => vm.IsResultsOpen, out this.isResultsOpen);
            
            // Throttle waits until SearchText has been unchanged for 200 ms, so typing "drum"
            // quickly runs one search rather than four.
            this.WhenAnyValue(s => s.SearchText)
                .Throttle(TimeSpan.FromMilliseconds(200))
                .Select(this.Search)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToProperty(this, vm => vm.FoundScenes, out this.foundScenes);
        }

        /// <summary>
        /// Gets a value indicating whether the results are being displayed.
        /// </summary>
        public bool IsResultsOpen => this.isResultsOpen.Value;

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public string SearchText
        {
            get { return this.searchText; }
            set { this.RaiseAndSetIfChanged(ref this.searchText, value); }
        }

        /// <summary>
        /// Gets an enumeration of all scenes that match the search criteria.
        /// </summary>
        public IEnumerable<SceneListItemVm> FoundScenes => this.foundScenes.Value;

        private IEnumerable<SceneListItemVm> Search(string st)
        {
            // Records each query against the current user id as user activity.
            Logger.TraceUser(this.userInfo.UserId, "Scene search", st, "UserActivity");

            // Matches and sorts in the UI culture, ignoring case; soft hyphens still count.
            CustomStringComparer stringComparer = new CustomStringComparer(this.currentCultureManager.UiCulture, ignoreCase: true, ignoreSoftHyphen: false);
            // ToArray creates every item view model once, before filtering. Where stays lazy, so
            // the filter runs again each time FoundScenes is enumerated.
            var filtered = this.storage.Scenes.GetAll()
                .OrderBy(s => s.Title.Value, stringComparer)
                .Select(s => this.sceneItemFactory(s))
                .ToArray()
                .Where(s => this.Filter(s, stringComparer, st));
            return filtered;
        }

        /// <summary>
        /// True when the scene title, or any tag title, contains the search string under the given
        /// comparer.
        /// </summary>
        private bool Filter(SceneListItemVm item, CustomStringComparer comparer, string searchString)
        {
            return comparer.Contains(item.Scene.Title.Value, searchString)
                   || item.Scene.Tags.Any(t => comparer.Contains(t.Title.Value, searchString));
        }
    }
}
