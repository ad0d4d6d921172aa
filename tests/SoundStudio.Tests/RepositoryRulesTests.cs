/*
 * Checks three rules of the data repository. User audio is kept on disk in an encoded form but
 * loads back as a plain WAV. A content file locked during a read does not cost the user's existing
 * scenes. Scenes loaded from core content are presets that cannot be deleted, and edits to them
 * are stored as a user copy with the same id.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;

namespace SoundStudio.Tests
{
    public class RepositoryRulesTests
    {
        [Fact]
        public void User_audio_is_stored_encoded_and_reads_back_as_the_original_wav()
        {
            using (var host = new SoundStudioHost())
            {
                var sound = ScenePlaybackTests.StoreSound(host, "Rain", 0.5);
                var file = Directory.GetFiles(Path.Combine(host.UserDir, "content"), "*.wav", SearchOption.AllDirectories).Single();

                var raw = File.ReadAllBytes(file);
                // The stored file does not open with the "RIFF" marker that starts a WAV file,
                // while the stream from LoadStreamForUri does.
                Assert.NotEqual("RIFF", Encoding.ASCII.GetString(raw, 0, 4));
                using (var stream = host.Resolve<IUnifiedDataRepository>().LoadStreamForUri(sound.AudioResourceUri.Value))
                {
                    var header = new byte[4];
                    stream.Read(header, 0, 4);
                    Assert.Equal("RIFF", Encoding.ASCII.GetString(header));
                }
            }
        }

        [Fact]
        public void A_user_file_that_cannot_be_read_at_start_keeps_its_scenes()
        {
            using (var host = new SoundStudioHost())
            {
                var sceneId = ScenePlaybackTests.StoreScene(host, "Forest").Id;
                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var repository = restarted.Resolve<IUnifiedDataRepository>();
                    // FileShare.None locks the user content file so the repository's read cannot
                    // open it while the handle is held. Any IOException that escapes is swallowed,
                    // because the test checks what happens afterwards.
                    using (File.Open(Path.Combine(host.UserDir, "content", "content.dat"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        try
                        {
                            repository.Scenes.GetAll();
                        }
                        catch (IOException)
                        {
                        }
                    }

                    // A store after the failed read must still leave the earlier scene in place,
                    // as the Get below checks.
                    ScenePlaybackTests.StoreScene(restarted, "Beach");
                    Assert.NotNull(repository.Scenes.Get(sceneId));
                }
            }
        }

        [Fact]
        public void A_preset_scene_cannot_be_deleted_and_a_saved_change_goes_to_the_user_copy()
        {
            // An explicit root is used so the directories can be rearranged between starts and
            // removed in the finally block.
            var root = Path.Combine(Path.GetTempPath(), "soundstudio-tests-" + Guid.NewGuid().ToString("N"));
            Guid presetId;
            using (var setup = new SoundStudioHost(root))
            {
                presetId = ScenePlaybackTests.StoreScene(setup, "Forest").Id;
            }

            // The user content written above becomes the preset (core) content of the next start.
            Directory.Delete(Path.Combine(root, "core", "content"), true);
            // Moving user content into core turns the scene stored above into a preset for the
            // next host. Core content is deleted first because Directory.Move throws when the
            // target already exists.
            Directory.Move(Path.Combine(root, "user", "content"), Path.Combine(root, "core", "content"));
            try
            {
                using (var host = new SoundStudioHost(root))
                {
                    var scenes = host.Resolve<IUnifiedDataRepository>().Scenes;
                    var preset = scenes.Get(presetId);
                    Assert.True(preset.IsPreset);

                    Assert.Throws<InvalidOperationException>(() => scenes.Delete(preset));
                    preset.Title.Value = "My forest";
                    scenes.Store(preset);

                    // The edited preset still appears only once in GetAll, and after a restart the
                    // user copy's title is the one read back.
                    Assert.Single(scenes.GetAll().Where(s => s.Id == presetId));
                    using (var restarted = new SoundStudioHost(root))
                    {
                        Assert.Equal("My forest", restarted.Resolve<IUnifiedDataRepository>().Scenes.Get(presetId).Title.Value);
                    }
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
