/*
 * Holds one category in the scene list: a localized name, its scenes, nested subcategories, and an
 * expanded flag that notifies bound views when it changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Panes.Scenes
{
    [Component(ownership: Ownership.External)]
    public class SceneListCategoryVm : ReactiveObject
    {
        private bool isExpanded;

        public ILocalized<string> Name { get; set; }

        public ObservableCollection<SceneListItemVm> Scenes { get; set; }

        public List<SceneListCategoryVm> Categories { get; set; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            // RaiseAndSetIfChanged stores the value and raises a property change notification only
            // when the new value differs from the stored one.
            set { this.RaiseAndSetIfChanged(ref isExpanded, value); }
        }
    }
}
