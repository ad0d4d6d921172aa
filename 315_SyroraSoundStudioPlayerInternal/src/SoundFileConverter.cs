/*
 * Converts an audio file into a mono WAV at the DataChunkSize sample rate, using two passes over
 * the source. The first pass reads every sample to measure RMS and peak and derive a gain. The
 * second pass reopens the source, applies that gain, writes the samples, then pads with silence to
 * a standardized length. Progress is reported through OnProgress as an integer percent: the first
 * quarter covers measuring and the rest covers writing and padding. Break sets a cancel flag that
 * both passes poll between chunks; ToWaveFormat clears it on entry, so Break only affects a
 * conversion already running.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using CSCore;
    using CSCore.Codecs;
    using CSCore.Codecs.WAV;
    using CSCore.MediaFoundation;
    using Syrora.SoundStudio.Localization;
    using Syrora.SoundStudio.Logging;
    using Syrora.SoundStudio.Registration;
    using System;

    [Component(Lifecycle.Transient, Ownership.Internal, new Type[0])]
    public class SoundFileConverter : ISoundFileConverter
    {
        /// <summary>
        /// Target levels in decibels relative to a full scale of 1.0, turned into linear amplitudes
        /// by DbToLinear. The gain lifts RMS to at least the minimum, keeps it at most the maximum
        /// average, and keeps the peak at most the peak target.
        /// </summary>
        private const double TargetMinAverageLevelDb = -37.0;
        private const double TargetMaxAverageLevelDb = -17.0;
        private const double TargetMaxPeakLevelDb = -5.0;
        /// <summary>
        /// Largest accepted length of the resampled mono source; anything longer is rejected before
        /// analysis starts.
        /// </summary>
        private const int UpperLengthLimit = 0x1926280;
        /// <summary>
        /// Lengths up to BasicLength are padded to BasicLength; longer ones are rounded up to a
        /// multiple of ExtendedLength (see GetStandarizedLength).
        /// </summary>
        private const int BasicLength = 0xd7b40;
        private const int ExtendedLength = 0x1adb80;
        /// <summary>
        /// Fraction of the progress range given to the measuring pass; writing and padding fill the
        /// remaining 0.75.
        /// </summary>
        private const double WriteSectionStart = 0.25;
        /// <summary>
        /// Serves both as the number of samples read per chunk and as the target sample rate passed
        /// to ChangeSampleRate.
        /// </summary>
        private const int DataChunkSize = 0xac44;
        /// <summary>
        /// Set by Break, polled by both read loops, and reset at the start of each ToWaveFormat
        /// call.
        /// </summary>
        private bool cancel;
        private static readonly Logger<SoundFileConverter> Log = new NLogLogger<SoundFileConverter>();

        public event EventHandler<EventArgs<int>> OnProgress;

        public void Break()
        {
            this.cancel = true;
        }

        /// <summary>
        /// Reads the source to its end, accumulating the sum and the maximum of squared samples.
        /// Returns false only when the very first read yields nothing, which the caller reports as
        /// an unreadable file. On cancellation it returns true with scale 1, so no error is
        /// reported.
        /// </summary>
        private bool CalculateNormalizationScale(ISampleSource mono, int originalAudioFileLength, out float scale)
        {
            float sumOfSquares = 0f;
            float peakSquare = 0f;
            int samplesRead = 0;
            float[] floatBuffer = GetEmptyArray(DataChunkSize);
            while (!this.cancel)
            {
                int chunkLength = Math.Min(DataChunkSize, originalAudioFileLength - samplesRead);
                int chunkRead = mono.Read(floatBuffer, 0, chunkLength);
                samplesRead += chunkRead;
                // Maps measuring progress into the range 0 to WriteSectionStart.
                this.UpdateProgress(WriteSectionStart * (((double)samplesRead) / ((double)originalAudioFileLength)));
                if (chunkRead == 0)
                {
                    if (samplesRead == 0)
                    {
                        scale = 1f;
                        return false;
                    }
                    break;
                }
                for (int i = 0; i < chunkRead; i++)
                {
                    float square = floatBuffer[i] * floatBuffer[i];
                    sumOfSquares += square;
                    if (square > peakSquare)
                    {
                        peakSquare = square;
                    }
                }
            }
            if (this.cancel)
            {
                scale = 1f;
                return true;
            }
            // RMS divides by the reported length, not by samplesRead, so a source that delivers
            // fewer samples than it reports yields a lower RMS.
            double rms = Math.Sqrt((double) (sumOfSquares / ((float) originalAudioFileLength)));
            double peak = Math.Sqrt((double) peakSquare);
            double minimumRms = DbToLinear(TargetMinAverageLevelDb);
            double maximumRms = DbToLinear(TargetMaxAverageLevelDb);
            double maximumPeak = DbToLinear(TargetMaxPeakLevelDb);
            // The clamps run in order: boost only up to the minimum average, never exceed the
            // maximum average (which can pull a loud file below 1), then cap by peak headroom
            // last. Example: rms 0.001 and peak 0.05 give 14.1, the average cap of 141 keeps 14.1,
            // then 0.562/0.05 = 11.2 gives scale 11.2.
            double candidateScale = Math.Max(1.0, minimumRms / rms);
            candidateScale = Math.Min(candidateScale, maximumRms / rms);
            scale = (float) Math.Min(candidateScale, maximumPeak / peak);
            return true;
        }

        private static double DbToLinear(double db) => 
            Math.Pow(10.0, db / 20.0);

        private static float[] GetEmptyArray(int size)
        {
            float[] destinationArray = new float[size];
            for (int i = 0; i < destinationArray.Length; i++)
            {
                destinationArray[i] = 0f;
            }
            return destinationArray;
        }

        /// <summary>
        /// Any length up to BasicLength becomes BasicLength, and ExtendedLength + 1 becomes 2 ×
        /// ExtendedLength. An exact multiple of ExtendedLength above BasicLength is kept unchanged,
        /// because of the (n - 1) / k + 1 ceiling form.
        /// </summary>
        private int GetStandarizedLength(int audioFileLength) => 
            (audioFileLength <= BasicLength) ? BasicLength : ((((audioFileLength - 1) / ExtendedLength) + 1) * ExtendedLength);

        /// <summary>
        /// Scales the whole buffer, including any stale tail past the samples just read; only the
        /// first wroteSamples are written, so that tail never reaches the file.
        /// </summary>
        private void PerformNormalization(float[] dataChunk, float scale)
        {
            for (int i = 0; i < dataChunk.Length; i++)
            {
                dataChunk[i] *= scale;
            }
        }

        /// <summary>
        /// Truncates to an integer percent, e.g. 0.257 becomes 25; does nothing when there are no
        /// subscribers.
        /// </summary>
        private void UpdateProgress(double progress)
        {
            if (this.OnProgress != null)
            {
                this.OnProgress(this, new EventArgs<int> { Value = (int) (100.0 * progress) });
            }
        }

        public SoundFileConverterResult ToWaveFormat(string source, string destination)
        {
            this.cancel = false;
            string duration;
            try
            {
                float scale = 0f;
                using (IWaveSource waveSource = CodecFactory.Instance.GetCodec(source))
                {
                    using (ISampleSource sampleSource = waveSource.ToMono().ChangeSampleRate(DataChunkSize).ToSampleSource())
                    {
                        // The check runs after resampling, so the limit applies to the mono sample
                        // count at the DataChunkSize rate, not to the file's own rate or channel
                        // count.
                        if (sampleSource.Length > UpperLengthLimit)
                        {
                            Log.Debug("ToWaveFormat", $"File {source} is {(sampleSource.Length / 44100.0)}s - maximum allowed is {600.0}");
                            return new SoundFileConverterResult(true, SoundsResources.Current.AddSoundPageNewSoundFileTooLongErrorText.Value);
                        }
                        // Integer division drops partial seconds, and only the minutes and seconds
                        // components are formatted, e.g. 95.7 s of samples gives "01:35".
                        TimeSpan span = TimeSpan.FromSeconds((double) (sampleSource.Length / 44100L));
                        duration = $"{span.Minutes:D2}:{span.Seconds:D2}";
                        if (!this.CalculateNormalizationScale(sampleSource, (int) sampleSource.Length, out scale))
                        {
                            Log.Debug("ToWaveFormat", $"{source} cannot be read; format not recognized");
                            return new SoundFileConverterResult(true, SoundsResources.Current.AddSoundPageNewSoundFileConvertionErrorText.Value);
                        }
                    }
                }
                // A cancel during measuring still returns a success result with the duration, and
                // the destination file is never opened.
                if (this.cancel)
                {
                    return new SoundFileConverterResult(duration);
                }
                // The source is opened a second time because the measuring pass has consumed the
                // first sample stream.
                using (IWaveSource waveSource = CodecFactory.Instance.GetCodec(source))
                {
                    using (ISampleSource sampleSource = waveSource.ToMono().ChangeSampleRate(DataChunkSize).ToSampleSource())
                    {
                        using (WaveWriter writer = new WaveWriter(destination, sampleSource.WaveFormat))
                        {
                            int samplesWritten = 0;
                            int audioFileLength = (int) sampleSource.Length;
                            int standardizedLength = this.GetStandarizedLength(audioFileLength);
                            float[] floatBuffer = GetEmptyArray(DataChunkSize);
                            while (!this.cancel)
                            {
                                int count = Math.Min(DataChunkSize, audioFileLength - samplesWritten);
                                int wroteSamples = sampleSource.Read(floatBuffer, 0, count);
                                samplesWritten += wroteSamples;
                                if (wroteSamples == 0)
                                {
                                    break;
                                }
                                this.PerformNormalization(floatBuffer, scale);
                                writer.WriteSamples(floatBuffer, 0, wroteSamples);
                                // Progress is measured against the standardized length, so the
                                // padding loop below carries it on to 100.
                                this.UpdateProgress(WriteSectionStart + ((0.75 * samplesWritten) / ((double) standardizedLength)));
                            }
                            if (!this.cancel)
                            {
                                // A fresh zero buffer is needed because floatBuffer still holds
                                // the last scaled audio chunk.
                                floatBuffer = GetEmptyArray(DataChunkSize);
                                int paddedLength = samplesWritten;
                                // Silence is appended until the total reaches the standardized
                                // length; a cancel here leaves the file shorter.
                                while (!this.cancel && (paddedLength < standardizedLength))
                                {
                                    int paddingCount = Math.Min(DataChunkSize, standardizedLength - paddedLength);
                                    writer.WriteSamples(floatBuffer, 0, paddingCount);
                                    paddedLength += paddingCount;
                                    this.UpdateProgress(WriteSectionStart + ((0.75 * paddedLength) / ((double) standardizedLength)));
                                }
                            }
                        }
                    }
                }
            }
            catch (MediaFoundationException exception)
            {
                // Only Media Foundation failures become an error result; any other exception
                // propagates to the caller.
                Log.LogException(exception, $"Error when reading {source}");
                return new SoundFileConverterResult(true, SoundsResources.Current.AddSoundPageNewSoundFileConvertionErrorText.Value);
            }
            return new SoundFileConverterResult(duration);
        }
    }
}
