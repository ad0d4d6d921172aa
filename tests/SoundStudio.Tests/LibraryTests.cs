/*
 * Covers the library's lookup rules: title search over stored scenes, favourites surviving a
 * restart through the settings manager, the order of sound categories, and the cap on recent
 * scenes. Scenes and sounds come from the ScenePlaybackTests helpers, and each restart check opens
 * a second host on the same root.
 */
using System;
using System.Globalization;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary;

namespace SoundStudio.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void The_library_is_searched_by_title_and_favourites_are_kept_across_a_restart()
        {
            using (var host = new SoundStudioHost())
            {
                var sound = ScenePlaybackTests.StoreSound(host, "Waves", 1);
                // The title holds a soft hyphen (U+00AD), yet the search for "beachside" must
                // still find it under the invariant culture.
                var beach = ScenePlaybackTests.StoreScene(host, "Beach\u00ADside", sound);
                ScenePlaybackTests.StoreScene(host, "Restaurant", sound);
                var scenes = host.Resolve<IUnifiedDataRepository>().Scenes.GetAll();

                var found = scenes.Filter("beachside", s => s.Title, CultureInfo.InvariantCulture).ToList();
                Assert.Equal(new[] { beach.Id }, found.Select(s => s.Id));
                // An empty search text yields no scenes at all, not every scene.
                Assert.Empty(scenes.Filter(string.Empty, s => s.Title, CultureInfo.InvariantCulture));

                var settings = host.Resolve<IHcpSettingsManager>();
                settings.MarkAsFavourite(beach);
                settings.Save();

                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var reloaded = restarted.Resolve<IUnifiedDataRepository>().Scenes.Get(beach.Id);
                    Assert.True(restarted.Resolve<IHcpSettingsManager>().IsFavorite(reloaded));
                }
            }
        }

        [Fact]
        public void The_sound_categories_sort_by_title_with_my_sound_files_first()
        {
            var mySounds = new SoundCategoryVm("My sound files".ToConstantLocalized(), true);
            // Forty categories are created in descending order, 39 down to 00, and the own-files
            // category is inserted in the middle. Sorting must move that category to the front and
            // reverse the rest, so index 1 becomes "Category 00" and index 40 "Category 39". The
            // two-digit format keeps numeric and text order in step.
            var categories = Enumerable.Range(0, 40).Select(i => new SoundCategoryVm(("Category " + (39 - i).ToString("D2")).ToConstantLocalized())).ToList();
            categories.Insert(20, mySounds);
            var comparer = new SoundCategoryVmComparer(StringComparer.CurrentCultureIgnoreCase);

            categories.Sort(comparer);

            Assert.Equal(0, comparer.Compare(mySounds, mySounds));
            Assert.Same(mySounds, categories[0]);
            Assert.Equal("Category 00", categories[1].Title.Value);
            Assert.Equal("Category 39", categories[40].Title.Value);
        }

        [Fact]
        public void Recent_scenes_keep_the_sixteen_last_played()
        {
            using (var host = new SoundStudioHost())
            {
                var sound = ScenePlaybackTests.StoreSound(host, "Waves", 1);
                var settings = host.Resolve<IHcpSettingsManager>();
                var first = ScenePlaybackTests.StoreScene(host, "Scene 0", sound);
                settings.UpdateScenePlay(first);
                for (var i = 1; i <= 16; i++)
                {
                    // The pause keeps the plays apart in time so "last played" has a clear order.
                    // After 17 plays the list holds 16, and the first scene is the one gone.
                    System.Threading.Thread.Sleep(2);
                    settings.UpdateScenePlay(ScenePlaybackTests.StoreScene(host, "Scene " + i, sound));
                }

                Assert.Equal(16, settings.HcpData.RecentScenes.Count);
                Assert.DoesNotContain(settings.HcpData.RecentScenes, r => r.Scene.Id == first.Id);
            }
        }
    }
}
