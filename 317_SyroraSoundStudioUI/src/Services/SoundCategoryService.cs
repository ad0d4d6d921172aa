/*
 * Builds sound-library view models from the repository's sounds and ignores every hidden sound.
 * Preset sounds are grouped into one category per tag, each sorted with the culture-aware title
 * comparer. Non-preset sounds go into a single custom category. The two Update methods bring
 * existing collections in line with the repository by removing entries for sounds that are gone
 * and adding entries for new ones, so the view models of unchanged sounds survive.
 */
using Autofac;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Observables;
using Syrora.SoundStudio.UI.Contracts.Services;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.SoundStudio.UI.Services
{
    /// <summary>
    /// Single instance, so categoryMap persists across calls; each call to
    /// GetCategorizedPresetSounds rebuilds the categories from the current sounds.
    /// </summary>
    [Syrora.SoundStudio.Registration.Component(Syrora.SoundStudio.Registration.Lifecycle.Singleton, Syrora.SoundStudio.Registration.Ownership.Internal)]
    public sealed class SoundCategoryService : ISoundCategoryService
    {
        private readonly Data.IUnifiedDataRepository dataRepository;
        private readonly SoundItemVm.Factory soundItemFactory;
        private readonly StringComparer titleComparer;

        /// <summary>
        /// Keyed by a tag title's invariant value, so tags with equal invariant titles share one
        /// category, which is titled by the first such tag met.
        /// </summary>
        private readonly Dictionary<string, SoundCategoryVm> categoryMap;

        public SoundCategoryService(Data.IUnifiedDataRepository dataRepository, SoundItemVm.Factory soundItemFactory, ICurrentCultureManager currentCultureManager)
        {
            this.dataRepository = dataRepository;
            this.soundItemFactory = soundItemFactory;
            this.titleComparer = new CustomStringComparer(currentCultureManager.UiCulture, true);
            this.categoryMap = new Dictionary<string, SoundCategoryVm>();
        }

        public IEnumerable<SoundCategoryVm> GetCategorizedPresetSounds()
        {
            var presetSounds = dataRepository.Sounds.GetAll().Where(s => s.IsHidden == false && s.IsPreset == true);
            categoryMap.Clear();
            foreach (var sound in presetSounds)
            {
                // One view model per sound is shared by all its categories; a sound tagged A and B
                // appears as the same instance in both.
                var vm = soundItemFactory(sound);
                foreach (var tag in sound.Tags)
                {
                    // Categories are cleared at the start of each call, so sounds are not added twice.
                    if (!categoryMap.TryGetValue(tag.Title.InvariantValue, out var tagVm))
                    {
                        tagVm = new SoundCategoryVm(tag.Title, false);
                        categoryMap.Add(tag.Title.InvariantValue, tagVm);
                    }
                    tagVm.Items.Add(vm);
                }
            }
            foreach (var tag in categoryMap.Values)
            {
                tag.Items.Sort((x, y) => titleComparer.Compare(x.Title.Value, y.Title.Value));
            }
            // The array is a snapshot, so the next call's Clear does not empty what earlier
            // callers received.
            return categoryMap.Values.ToArray();
        }

        public SoundCategoryVm GetUserSounds()
        {
            var userSoundsVm = new SoundCategoryVm(ScenesResources.Current.SoundLibraryCustomCategoryText, true);

            // The initial list is ordered by OrderBy's default comparer on Title.Value, while the
            // Update methods sort with titleComparer.
            var userSounds = dataRepository.Sounds.GetAll()
                                           .Where(s => s.IsHidden == false && s.IsPreset == false)
                                           .OrderBy(s => s.Title.Value)
                                           .Select(s => soundItemFactory(s));
            userSoundsVm.Items.AddRange(userSounds);

            return userSoundsVm;
        }

        public void UpdateUserSounds(SoundCategoryVm userSoundCategory)
        {
            var userSounds = dataRepository.Sounds.GetAll().Where(s => s.IsHidden == false && s.IsPreset == false).ToArray();
            // This query is lazy, so at the AddRange below it reads Items as they are after
            // RemoveAll.
            var existingSounds = userSoundCategory.Items.Select(svm => svm.Sound);

            // Example: repository sounds {A, B} and items {A, C}. C is removed, B gets a new view
            // model, and A keeps its existing one, then all are re-sorted.
            userSoundCategory.Items.RemoveAll(svm => userSounds.Contains(svm.Sound) == false);
            userSoundCategory.Items.AddRange(userSounds.Where(s => existingSounds.Contains(s) == false).Select(s => soundItemFactory.Invoke(s)));
            userSoundCategory.Items.Sort((x, y) => titleComparer.Compare(x.Title.Value, y.Title.Value));
        }

        public void UpdateAllSoundList(System.Collections.ObjectModel.ObservableCollection<SoundItemVm> sounds)
        {
            var userSounds = dataRepository.Sounds.GetAll().Where(s => s.IsHidden == false && s.IsPreset == false).ToArray();

            // Only non-preset entries are candidates for removal; preset entries in the list are
            // kept whatever the repository holds.
            sounds.RemoveAll(svm => svm.Sound.IsPreset == false && userSounds.Contains(svm.Sound)  == false);
            // The new view models are built into an array before AddRange changes sounds, and
            // titleComparer is handed to AddRange along with them.
            sounds.AddRange(userSounds.Where(s => sounds.All(svm => svm.Sound != s)).Select(s => soundItemFactory.Invoke(s)).ToArray(),
                            (x, y) => titleComparer.Compare(x.Title.Value,
                                                            y.Title.Value));

        }
    }
}
