/*
 * Holds one sound library category: a localized title, its sound items and an expansion flag that
 * raises a change notification only when the value differs. A separate flag marks the category
 * that holds the user's own sound files.
 */
using System.Collections.ObjectModel;
using Syrora.SoundStudio.Localization;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary
{
    public sealed class SoundCategoryVm : ReactiveObject
    {
        private bool isExpanded;

        public SoundCategoryVm(ILocalized<string> title, bool isMySoundFilesCategory = false)
        {
            Title = title;
            IsMySoundFilesCategory = isMySoundFilesCategory;
        }

        public bool IsMySoundFilesCategory { get; }

        public ObservableCollection<SoundItemVm> Items { get; } = new ObservableCollection<SoundItemVm>();

        public ILocalized<string> Title { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isExpanded, value);
            }
        }
    }
}
