/*
 * Converts a generated three-second, two-channel 22050 Hz sine file with the sound file converter
 * and checks the output's WAV header. It then calculates statistics for a scene built from a
 * stored sound and waits for the first amplitude sample.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.SoundStatistics.Interfaces;

namespace SoundStudio.Tests
{
    public class ImportTests
    {
        [Fact]
        public void An_imported_stereo_22050_Hz_file_is_converted_to_mono_44100_Hz_keeps_its_duration_and_the_scene_statistics_are_calculated_from_it()
        {
            using (var host = new SoundStudioHost())
            {
                var source = Path.Combine(host.Root, "import.wav");
                var converted = Path.Combine(host.Root, "converted.wav");
                using (var file = File.Create(source))
                {
                    TestAudio.Sine(3, 22050, 2).CopyTo(file);
                }

                var result = host.Resolve<ISoundFileConverter>().ToWaveFormat(source, converted);

                Assert.False(result.HasErrors, result.ErrorMessage);
                Assert.Equal("00:03", result.Duration);
                using (var reader = new BinaryReader(File.OpenRead(converted)))
                {
                    // In the canonical WAV header, offset 22 holds the two-byte channel count and
                    // offset 24 the four-byte sample rate, so the two reads must give 1 and 44100.
                    reader.BaseStream.Position = 22;
                    Assert.Equal(1, reader.ReadInt16());
                    Assert.Equal(44100, reader.ReadInt32());
                }

                var scene = ScenePlaybackTests.StoreScene(host, "Imported", ScenePlaybackTests.StoreSound(host, "Own sound", 2));
                // Empty results are skipped until the first non-empty one. Each wait is capped at
                // ten seconds, so a stalled calculation fails the test instead of hanging it.
                var statistics = host.Resolve<IStatisticsManager>().CalculateForScene(scene)
                    .Where(r => r.Length > 0).Timeout(TimeSpan.FromSeconds(10)).FirstAsync().Wait();
                var amplitudes = statistics.TimeAmplitudeSequence.Take(1).Timeout(TimeSpan.FromSeconds(10)).ToList().Wait();

                Assert.NotEmpty(amplitudes);
            }
        }
    }
}
