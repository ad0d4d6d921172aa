/*
 * Plays stored scenes through the player's remote control and checks playback time, pausing,
 * stopping and how a sound's weight is spread over speakers. The file also holds the helpers that
 * other test classes use to store sounds and scenes. SoundFile hands the sound service a generated
 * sine WAV of the wanted length, and StoreSound stores it. StoreScene places the sounds on the
 * scene radius and stores the scene. WaitFor polls a condition, because playback time advances
 * while the test thread is waiting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;

namespace SoundStudio.Tests
{
    public class ScenePlaybackTests
    {
        /// <summary>
        /// A sound file that needs no file on disk: each GetSoundStream call builds a fresh WAV
        /// stream from TestAudio.Sine.
        /// </summary>
        internal sealed class SoundFile : ISoundFileDm
        {
            private readonly double seconds;

            public SoundFile(string title, double seconds)
            {
                Title = title;
                this.seconds = seconds;
                // The duration is text in minutes and seconds, so 2 seconds gives "00:02".
                Duration = TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
            }

            public string Title { get; }

            public string Duration { get; }

            public bool IsProcessCanceled => false;

            public Stream GetSoundStream() => TestAudio.Sine(seconds);
        }

        internal static ObservableSound StoreSound(SoundStudioHost host, string title, double seconds)
        {
            return host.Resolve<ISoundService>().StoreSound(new SoundFile(title, seconds));
        }

        internal static ObservableScene StoreScene(SoundStudioHost host, string title, params ObservableSound[] sounds)
        {
            var scene = host.Resolve<ObservableScene.Factory>()();
            scene.Title = title.ToConstantLocalized().ToEditable();
            // Sounds go on the scene radius 90 degrees apart, starting at 60: two sounds sit at 60
            // and 150 degrees.
            var angle = 60.0;
            foreach (var sound in sounds)
            {
                scene.Sounds.Add(new ObservableSoundInScene(sound)
                {
                    Title = sound.Title,
                    Volume = 1,
                    StartingCoordinates = new PolarHCPCoordinates2D(ObservableScene.SceneRadius, angle),
                });
                angle += 90;
            }

            host.Resolve<IUnifiedDataRepository>().Scenes.Store(scene);
            return scene;
        }

        /// <summary>
        /// Polls every 20 ms and returns false once more than the given milliseconds have passed. A
        /// test can then fail its assert with its own message instead of waiting forever.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }

                Thread.Sleep(20);
            }

            return true;
        }

        [Fact]
        public void A_scene_plays_on_the_audio_stand_in_with_its_sounds_panned_over_several_speakers()
        {
            using (var host = new SoundStudioHost())
            {
                var scene = StoreScene(host, "Street", StoreSound(host, "Car", 2), StoreSound(host, "Birds", 1));
                var player = host.Resolve<IPlayerRemoteControl>();

                player.PlayScene(scene, false);

                // Playback time advances while the test waits, so the test polls until more than
                // 0.3 s of scene time have passed.
                Assert.True(WaitFor(() => scene.CurrentTime > 0.3), "the scene's playback time does not advance");
                Assert.True(scene.IsPlaying);
                // The first sound, on the scene radius at 60 degrees, is expected to reach exactly
                // two channels with a weight above 0.01.
                var weights = host.Resolve<ISoundWeightCalculator>().CalculateWeights(scene.Sounds[0], 1.0);
                Assert.Equal(2, weights.Count(w => w > 0.01));
                player.StopScene(false);
            }
        }

        [Fact]
        public void A_scene_stopped_while_paused_plays_again_from_the_start()
        {
            using (var host = new SoundStudioHost())
            {
                var scene = StoreScene(host, "Street", StoreSound(host, "Car", 3));
                var player = host.Resolve<IPlayerRemoteControl>();

                player.PlayScene(scene, false);
                Assert.True(WaitFor(() => scene.CurrentTime > 1.0), "the scene's playback time does not advance");
                player.PauseScene(false);
                // The time at the pause is kept so the test can show that the next PlayScene
                // starts below it, from the beginning rather than from the pause.
                var pausedAt = scene.CurrentTime;
                player.StopScene(false);

                // The stop is checked by the scene time dropping below 0.05 s, polled like the
                // start rather than read at once.
                Assert.True(WaitFor(() => scene.CurrentTime < 0.05), $"the stopped scene stays at {scene.CurrentTime} s");
                player.PlayScene(scene, false);
                Assert.True(WaitFor(() => scene.CurrentTime > 0.05), "the scene's playback time does not advance");
                Assert.True(scene.CurrentTime < pausedAt, $"the scene plays on from {scene.CurrentTime} s");
                player.StopScene(false);
            }
        }
    }
}
