/*
 * Tests of scene editing, run against the program's container and against the observable data
 * types on their own. The tests cover change tracking and its reset from the repository,
 * persistence across a second host on the same root folder, deep cloning of a tag, and where a
 * moving sound is for a given playback time. The first test builds its scene through the helpers
 * of ScenePlaybackTests, which store the scene in the repository before tracking is turned on.
 */
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;

namespace SoundStudio.Tests
{
    public class SceneEditingTests
    {
        [Fact]
        public void An_edited_scene_is_dirty_is_saved_for_the_next_start_and_a_reset_restores_the_saved_state()
        {
            using (var host = new SoundStudioHost())
            {
                var repository = host.Resolve<IUnifiedDataRepository>();
                var scene = ScenePlaybackTests.StoreScene(host, "Office", ScenePlaybackTests.StoreSound(host, "Phone", 1));
                // Tracking is turned on only after StoreScene has stored the scene, so the scene
                // starts clean and only the edits below make it dirty.
                scene.IsTrackingChanges = true;

                scene.Sounds[0].Volume = 0.25;
                Assert.True(scene.IsDirty);
                repository.Scenes.Store(scene);
                Assert.False(scene.IsDirty);

                scene.Sounds[0].Volume = 0.75;
                scene.Title.Value = "Open office";
                // The asserts below show that this reload puts back both the 0.25 volume and the
                // title from the last Store, drops the 0.75 and "Open office" edits, and clears
                // IsDirty.
                repository.Scenes.ReloadFromRepository(scene.Id, true);
                Assert.Equal(0.25, scene.Sounds[0].Volume);
                Assert.Equal("Office", scene.Title.Value);
                Assert.False(scene.IsDirty);

                // A second host on the same Root reads the folders the first one wrote, as the
                // program would on its next start.
                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var reloaded = restarted.Resolve<IUnifiedDataRepository>().Scenes.Get(scene.Id);
                    Assert.Equal(0.25, reloaded.Sounds[0].Volume);
                    // The angles are doubles, so they are compared to six decimal places.
                    Assert.Equal(scene.Sounds[0].StartingCoordinates.Angle, reloaded.Sounds[0].StartingCoordinates.Angle, 6);
                }
            }
        }

        [Fact]
        public void Editing_the_title_of_a_cloned_tag_leaves_the_source_tag_unchanged()
        {
            var tag = new ObservableTag { Title = "Nature".ToConstantLocalized().ToEditable() };
            var clone = (ObservableTag)tag.CloneDeep();

            clone.Title.Value = "Outdoor";

            Assert.Equal("Nature", tag.Title.Value);
        }

        [Fact]
        public void A_sound_moving_in_a_circle_changes_its_place_with_playback_time_and_keeps_its_distance()
        {
            var sound = new ObservableSoundInScene(null) { StartingCoordinates = new PolarHCPCoordinates2D(3, 0) };
            sound.ChangeToCircleMovement(1);

            // Worked example from the asserts: with 2.5 of 10 seconds played, the sound has gone a
            // quarter turn from its start at 0 degrees to 90 degrees, and its distance stays 3.
            sound.UpdateProgress(2.5, 10);

            Assert.Equal(90, sound.Coordinates.Angle, 6);
            Assert.Equal(3, sound.Coordinates.Distance, 6);
        }

        [Fact]
        public void A_sound_on_a_line_goes_to_the_end_point_and_back_within_one_cycle()
        {
            var sound = new ObservableSoundInScene(null) { StartingCoordinates = new PolarHCPCoordinates2D(2, 90) };
            sound.ChangeToLineMovement(1, null, new PolarHCPCoordinates2D(2, 270));

            // At half of the 10 second cycle the sound is at the end point, distance 2 and angle
            // 270.
            sound.UpdateProgress(5, 10);
            Assert.Equal(2, sound.Coordinates.Distance, 6);
            Assert.Equal(270, sound.Coordinates.Angle, 6);

            // At a quarter of the cycle the sound is halfway along the line between (2, 90) and
            // (2, 270). Those points lie opposite each other, so halfway is the centre, at
            // distance 0.
            sound.UpdateProgress(2.5, 10);
            Assert.Equal(0, sound.Coordinates.Distance, 6);
        }
    }
}
