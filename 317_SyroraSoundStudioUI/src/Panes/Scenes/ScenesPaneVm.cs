/*
 * Rebuilds three expanded categories each time the pane opens: favourite scenes in stored order,
 * recent scenes newest first, and all scenes sorted by title, ignoring case, in the current
 * culture. Each category wraps its scenes through the injected item factory after dropping null
 * scenes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;

namespace Syrora.SoundStudio.UI.Panes.Scenes
{
    /// <summary>
    /// The side pane listing the scenes: the favourites, the recently played ones and all scenes by title.
    /// </summary>
    [Component(Lifecycle.Transient)]
    public sealed class ScenesPaneVm : PaneViewModel
    {
        private readonly IUnifiedDataRepository repository;
        private readonly IHcpSettingsManager settings;
        private readonly SceneListItemVm.Factory itemFactory;

        public ScenesPaneVm(IUnifiedDataRepository repository, IHcpSettingsManager settings, SceneListItemVm.Factory itemFactory)
        {
            this.repository = repository;
            this.settings = settings;
            this.itemFactory = itemFactory;
            Categories = new ObservableCollection<SceneListCategoryVm>();
        }

        public ObservableCollection<SceneListCategoryVm> Categories { get; }

        public override void OnOpen()
        {
            base.OnOpen();
            // Clearing first keeps repeated opens from stacking duplicate categories.
            Categories.Clear();
            Categories.Add(Category("Favorites", settings.HcpData.FavoriteScenes.Select(r => r.Scene)));
            // Example: recent entries accessed at 10:00 and 12:00 list the 12:00 scene first.
            Categories.Add(Category("Recent", settings.HcpData.RecentScenes.OrderByDescending(r => r.LastAccessTime).Select(r => r.Scene)));
            // A scene with a null Title sorts by a null key, which the string comparer places
            // before any title.
            Categories.Add(Category("All", repository.Scenes.GetAll().OrderBy(s => s.Title?.Value, StringComparer.CurrentCultureIgnoreCase)));
        }

        private SceneListCategoryVm Category(string name, IEnumerable<Data.Observables.ObservableScene> scenes)
        {
            // Null scenes are filtered out before the factory runs, so every item wraps a real
            // scene.
            return new SceneListCategoryVm
            {
                Name = name.ToConstantLocalized(),
                Scenes = new ObservableCollection<SceneListItemVm>(scenes.Where(s => s != null).Select(s => itemFactory(s))),
                IsExpanded = true,
            };
        }
    }
}
