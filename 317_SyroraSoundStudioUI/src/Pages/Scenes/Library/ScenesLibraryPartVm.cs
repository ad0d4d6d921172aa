/*
 * Builds the scene tiles for the scenes library, filtered to favorite, recent or non-preset scenes
 * and sorted by title or by last access time. Changing either mode finishes pending tile actions
 * and calls CreateTiles, which starts a background run that rebuilds SceneTiles while holding
 * tileCreationLock and sends each collection change to the dispatcher thread. Tile view models are
 * cached per scene and reused across rebuilds until OnClose disposes them. Each tile gets delete
 * and unfavorite callbacks; when their observable fires, the tile is removed, and a delete also
 * removes the scene from the repository.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Utils;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Library
{
    /// <summary>
    /// Holds the shared tile cache and the state of the background rebuild; the two locks below
    /// keep rebuilds, OnClose and tile removal from touching that state at the same time.
    /// </summary>
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public sealed class ScenesLibraryPartVm : LifetimeAwareViewModel
    {
        private readonly IDispatcher dispatcher;
        private readonly IHcpSettingsManager settings;
        private readonly IUnifiedDataRepository dataRepository;
        private readonly SceneTilePartVm.Factory sceneTileFactory;
        private readonly NewSceneTilePartVm.Factory newSceneTileFactory;
        private readonly ObservableAsPropertyHelper<bool> isFavoritesFilterModeCurrent;
        private readonly ObservableAsPropertyHelper<bool> isRecentFilterModeCurrent;
        private readonly ObservableAsPropertyHelper<bool> isCustomFilterModeCurrent;
        private readonly IEditedScenesManager editedSceneManager;
        private readonly ICurrentCultureManager currentCultureManager;

        private TileFilterMode currentFilterMode;
        private TileSortingMode sortingMode;
        /// <summary>
        /// Despite its name this holds the CancellationTokenSource of the current rebuild; it is
        /// read, replaced, cancelled and nulled only under tokenLock.
        /// </summary>
        private CancellationTokenSource cancellationToken;
        /// <summary>
        /// Set to 1 by CreateTiles when it schedules a run, and reset to 0 once that run holds
        /// tileCreationLock; while it is 1, further CreateTiles calls are dropped.
        /// </summary>
        private int isPendingProcessing;

        /// <summary>
        /// Lets rebuilds reuse tile view models instead of creating new ones; guarded by
        /// tileCreationLock and emptied with disposal in OnClose.
        /// </summary>
        private readonly Dictionary<ObservableScene, SceneTilePartVm> tileCache = new Dictionary<ObservableScene, SceneTilePartVm>();
        private readonly object tileCreationLock = new object();
        private readonly object tokenLock = new object();

        public ScenesLibraryPartVm(IDispatcher dispatcher, IHcpSettingsManager settings, IUnifiedDataRepository dataRepository,
            IEditedScenesManager editedSceneManager, ICurrentCultureManager currentCultureManager,
            NewSceneTilePartVm.Factory newSceneTileFactory,
            SceneTilePartVm.Factory sceneTileFactory)
        {
            this.dispatcher = dispatcher;
            this.settings = settings;
            this.dataRepository = dataRepository;
            this.sceneTileFactory = sceneTileFactory;
            this.editedSceneManager = editedSceneManager;
            this.currentCultureManager = currentCultureManager;
            this.newSceneTileFactory = newSceneTileFactory;
            SceneTiles = new ObservableCollection<ISceneTilePartVm>();
            // These go through the setters, so any assignment that changes the stored value runs
            // the full setter, CreateTiles included.
            CurrentFilterMode = TileFilterMode.Favorites;
            SortingMode = TileSortingMode.Title;

            // WhenAnyValue emits the current mode on subscription, so the initialValue of false
            // only holds until that first value arrives.
            isFavoritesFilterModeCurrent =
                this.WhenAnyValue(v => v.CurrentFilterMode).Select(v => v == TileFilterMode.Favorites)
                    .ToProperty(this, vm => vm.IsFavoritesFilterModeCurrent, initialValue: false);

            isRecentFilterModeCurrent =
                this.WhenAnyValue(v => v.CurrentFilterMode).Select(v => v == TileFilterMode.Recent)
                    .ToProperty(this, vm => vm.IsRecentFilterModeCurrent, initialValue: false);

            isCustomFilterModeCurrent =
                this.WhenAnyValue(v => v.CurrentFilterMode).Select(v => v == TileFilterMode.Custom)
                    .ToProperty(this, vm => vm.IsCustomFilterModeCurrent, initialValue: false);

            ChangeFilterModeCommand = ReactiveCommand<object>.Create();
            // The parameter must be a boxed TileFilterMode; any other type makes the unboxing cast
            // throw.
            ChangeFilterModeCommand.Subscribe(param => { CurrentFilterMode = (TileFilterMode) param; });
        }

        public ReactiveCommand<object> ChangeFilterModeCommand { get; }

        public bool IsFavoritesFilterModeCurrent
        {
            get { return isFavoritesFilterModeCurrent.Value; }
        }

        public bool IsRecentFilterModeCurrent
        {
            get { return isRecentFilterModeCurrent.Value; }
        }

        public bool IsCustomFilterModeCurrent
        {
            get { return isCustomFilterModeCurrent.Value; }
        }

        public TileFilterMode CurrentFilterMode
        {
            get { return currentFilterMode; }
            set
            {
                if (value == currentFilterMode)
                {
                    return;
                }
                // Pending actions on existing tiles are completed before the old tiles are
                // cleared; the array copy keeps the loop valid if the collection changes, and
                // tiles that are not SceneTilePartVm are skipped.
                foreach (var sceneTile in SceneTiles.ToArray())
                {
                    (sceneTile as SceneTilePartVm)?.CompletePendingActions();
                }
                currentFilterMode = value;
                this.RaisePropertyChanged();
                CreateTiles();
            }
        }

        public TileSortingMode SortingMode
        {
            get { return sortingMode; }
            set
            {
                if (value == sortingMode)
                {
                    return;
                }
                foreach (var sceneTile in SceneTiles.ToArray())
                {
                    (sceneTile as SceneTilePartVm)?.CompletePendingActions();
                }
                sortingMode = value;
                this.RaisePropertyChanged();
                CreateTiles();
            }
        }

        public ObservableCollection<ISceneTilePartVm> SceneTiles { get; }

        public override void OnOpen()
        {
            CreateTiles();
        }

        public override void OnClose()
        {
            base.OnClose();
            lock (tokenLock)
            {
                if (isPendingProcessing == 0)
                {
                    // While a run is queued but has not yet taken tileCreationLock, nothing is
                    // cancelled here; cancelling the token passed to Task.Run before the task
                    // starts would keep the delegate from running, and isPendingProcessing would
                    // stay 1.
                    cancellationToken?.Cancel();
                }
            }
            // Waits for a running rebuild to leave the lock, so cached tiles are not disposed
            // while that run is still adding them.
            lock (tileCreationLock)
            {
                foreach (var cacheItem in tileCache.ToArray())
                {
                    cacheItem.Value.Dispose();
                }
                tileCache.Clear();
            }
        }

        private IEnumerable<ObservableScene> GetScenes()
        {
            switch (CurrentFilterMode)
            {
                case TileFilterMode.Favorites:
                    return dataRepository.Scenes.GetAll().Where(x => settings.IsFavorite(x));

                case TileFilterMode.Recent:
                    // Keeps the order of the recent list, which matters only until SortScenes
                    // reorders it.
                    return settings.HcpData.RecentScenes.Select(ts => ts.Scene);

                case TileFilterMode.Custom:
                    return dataRepository.Scenes.GetAll().Where(s => !s.IsPreset);

                default:
                    throw new ArgumentOutOfRangeException("CurrentFilterMode", CurrentFilterMode, null);
            }
        }

        private IEnumerable<ObservableScene> SortScenes(IEnumerable<ObservableScene> scenes)
        {
            switch (sortingMode)
            {
                case TileSortingMode.Title:
                    var sortingAlgorithm = new CustomStringComparer(currentCultureManager.UiCulture, true, false);
                    return scenes.OrderBy(s => s.Title.Value, sortingAlgorithm);

                case TileSortingMode.LastUse:
                    // Scenes with no matching timestamp entry get DateTime.MinValue and sort last;
                    // for example, B accessed after A gives B, A, then any unlisted scenes.
                    // OrderByDescending is stable, so ties keep their input order.
                    return scenes.OrderByDescending(SortingTimestamp);
                default:
                    throw new ArgumentOutOfRangeException("SortingMode", SortingMode, null);
            }
        }

        private DateTime SortingTimestamp(ObservableScene scene)
        {
            // The timestamp list used matches the active filter, so the same scene can sort
            // differently under Favorites, Recent and Custom.
            switch (currentFilterMode)
            {
                case TileFilterMode.Favorites:
                    return settings.HcpData.FavoriteScenes.FirstOrDefault(r => r.Scene == scene)?.LastAccessTime ?? DateTime.MinValue;

                case TileFilterMode.Recent:
                    return settings.HcpData.RecentScenes.FirstOrDefault(r => r.Scene == scene)?.LastAccessTime ?? DateTime.MinValue;

                case TileFilterMode.Custom:
                    return settings.HcpData.SavedScenes.FirstOrDefault(r => r.Scene == scene)?.LastAccessTime ?? DateTime.MinValue;

                default:
                    throw new ArgumentOutOfRangeException("CurrentFilterMode", CurrentFilterMode, null);
            }
        }

        private async void CreateTiles()
        {
            // If we are already processing tiles - just return and let if finish, this method is run again
            if (Interlocked.CompareExchange(ref isPendingProcessing, 1, 0) == 1)
            {
                return;
            }

            // We want to cancel current tile creation process
            CancellationToken token;
            // isPendingProcessing was 0, so any earlier run already holds its source; cancelling
            // that source makes its loop stop before the new run starts.
            lock (tokenLock)
            {
                cancellationToken?.Cancel();
                cancellationToken = new CancellationTokenSource();
                token = cancellationToken.Token;
            }
            await Task.Run(() => CreateTilesAsync(), token);
        }

        private void CreateTilesAsync()
        {
            CancellationTokenSource currentToken = null;
            try
            {
                lock (tileCreationLock)
                {
                    currentToken = cancellationToken;
                    // Resetting the flag once the lock is held means that any CreateTiles call
                    // from here on schedules a fresh run and cancels this one. Calls that arrived
                    // earlier were dropped, but this run reads the filter and sort modes after
                    // taking the lock, so it still uses their latest values.
                    isPendingProcessing = 0;

                    ClearTiles();

                    // ToList runs the filter once, so the sort and loop work on a fixed snapshot.
                    var scenes = GetScenes().ToList();
                    var sorted = SortScenes(scenes);

                    if (currentFilterMode == TileFilterMode.Custom)
                    {
                        // In Custom mode the new-scene tile is always placed first, ahead of the
                        // sorted scene tiles.
                        AddTile(newSceneTileFactory());
                    }

                    foreach (var scene in sorted)
                    {
                        // Checked once per scene, so a cancelled run stops after its current tile
                        // and leaves a partial list for the next run to clear.
                        if (currentToken.Token.IsCancellationRequested)
                        {
                            break;
                        }
                        var tile = tileCache.TryGetValue(scene) ?? sceneTileFactory(scene, DoDeleteScene, InvokeRemoveFromFavourites);
                        tileCache[scene] = tile;
                        AddTile(tile);
                        Thread.Sleep(0); // throttling so that we allow ui thread to be rendered
                    }
                }
            }
            finally
            {
                // Disposing and nulling the source under the same lock means CreateTiles and
                // OnClose only call Cancel on a source that is still live; a newer source set by a
                // later call is left in place.
                lock (tokenLock)
                {
                    currentToken?.Dispose();
                    if (currentToken == cancellationToken)
                    {
                        cancellationToken = null;
                    }
                }
            }
        }

        private void ClearTiles()
        {
            // Ensure that this all runs on the dispatcher thread
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch(ClearTiles);
                return;
            }

            SceneTiles.Clear();
        }

        /// <summary>
        /// The delete runs only on the first value from the observable; if that value arrives
        /// during Subscribe, subscription is still null and is not disposed.
        /// </summary>
        private void DoDeleteScene(IObservable<SceneTilePartVm> sceneTileBeingDeleted)
        {
            IDisposable subscription = null;
            subscription = sceneTileBeingDeleted.Subscribe(sceneTile =>
            {
                var scene = sceneTile.Scene;
                // A scene that is no longer in the repository is skipped, so a second delete
                // request for the same scene does nothing.
                if (dataRepository.Scenes.Contains(scene.Id))
                {
                    settings.CleanSceneTimestamps(scene);
                    dataRepository.Scenes.Delete(scene);
                    RemoveTile(sceneTile, true);
                }
                subscription?.Dispose();
            });
        }

        private void AddTile(ISceneTilePartVm tile)
        {
            // Ensure that this all runs on the dispatcher thread
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch(AddTile, tile);
                return;
            }
            if (tile != null)
            {
                SceneTiles.Add(tile);
            }
        }

        private void InvokeRemoveFromFavourites(IObservable<SceneTilePartVm> action)
        {
            // The filter mode is checked here when the callback is called, and again in RemoveTile
            // when the value arrives.
            if (IsFavoritesFilterModeCurrent)
            {
                IDisposable subscription = null;
                subscription = action.Subscribe(scene =>
                {
                    RemoveTile(scene, false);
                    subscription?.Dispose();
                });
            }
        }

        private void RemoveTile(SceneTilePartVm scene, bool isDeleting)
        {
            // Ensure that this all runs on the dispatcher thread
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch(RemoveTile, scene, isDeleting);
                return;
            }

            // only remove if we are deleting, or we are in the favourites mode
            if (!isDeleting && !IsFavoritesFilterModeCurrent)
            {
                return;
            }

            if (isDeleting)
            {
                editedSceneManager.Remove(scene.Scene);
            }

            SceneTiles.Remove(scene);
            // Refreshes the default collection view, so any sorting or filtering applied to that
            // view is redone after the removal.
            System.Windows.Data.CollectionViewSource.GetDefaultView(SceneTiles).Refresh();
            lock (tileCreationLock)
            {
                // The cache is changed under the same lock the rebuild holds, so a running rebuild
                // never sees a half-updated dictionary.
                tileCache.Remove(scene.Scene);
            }
            scene.Dispose();
        }
    }
}
