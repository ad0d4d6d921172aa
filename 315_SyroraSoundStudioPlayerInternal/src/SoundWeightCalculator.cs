/*
 * Filters and sorts the configured speakers once, then turns a sound's position into one gain per
 * output channel. The model overload derives a position, a background flag and a volume. The
 * coordinate overload computes the gains, with Pan splitting a direction between the neighbouring
 * speakers that enclose it. The directional and even parts are blended in power, weighted by how
 * far the sound is from the centre.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using System;
    using System.Linq;
    using Syrora.SoundStudio.Data;
    using Syrora.SoundStudio.Data.Observables;
    using Syrora.SoundStudio.Data.Observables.Audio;
    using Syrora.SoundStudio.Data.PlayerInterfaces;

    /// <summary>
    /// The level of a sound on each output channel. A sound at the edge of the scene comes from its direction,
    /// panned between the two speakers around it with constant power; towards the centre it spreads evenly over
    /// all speakers. A background sound is even on all speakers; a sound parked outside the scene is silent.
    /// </summary>
    internal sealed class SoundWeightCalculator : ISoundWeightCalculator
    {
        private readonly int channels;
        private readonly ObservableSpeaker[] speakers;

        /// <summary>
        /// Keeps only enabled speakers whose channel exists on the device, sorted by angle in [0,
        /// 360); Pan relies on this order to find neighbours.
        /// </summary>
        public SoundWeightCalculator(ObservableAudioDeviceConfiguration configuration, int channels)
        {
            this.channels = channels;
            speakers = (configuration?.Speakers ?? Enumerable.Empty<ObservableSpeaker>())
                .Where(s => !s.IsDisabled && s.ChannelNumber >= 0 && s.ChannelNumber < channels)
                .OrderBy(s => Normalize(s.AngleDegrees))
                .ToArray();
        }

        public float[] CalculateWeights(IObservableSceneSound model, double volumeScale)
        {
            // A model that is not positioned counts as background at the centre.
            var positioned = model as IObservablePositionedSceneSound;
            var position = positioned?.Coordinates ?? new PolarHCPCoordinates2D(0, 0);
            return CalculateWeights(position, positioned == null, model.ActualVolume * volumeScale);
        }

        public float[] CalculateWeights(PolarHCPCoordinates2D position, bool isBackground, double volume)
        {
            // Channels without a kept speaker stay at zero; with no speakers, or a volume of zero
            // or below, every channel is zero.
            var weights = new float[channels];
            if (speakers.Length == 0 || volume <= 0)
            {
                return weights;
            }

            // Equal power share: with 4 speakers each gets 1/√4 = 0.5, and the squares sum to 1.
            var even = 1.0 / Math.Sqrt(speakers.Length);
            if (isBackground)
            {
                foreach (var speaker in speakers)
                {
                    weights[speaker.ChannelNumber] = (float)(volume * even);
                }

                return weights;
            }

            if (position.Distance > ObservableScene.SceneRadius)
            {
                return weights;
            }

            var directional = new double[channels];
            Pan(Normalize(position.Angle), directional);
            // Worked example with 4 speakers and the sound pointing at speaker A. At the edge, A
            // gets volume·1 and the others 0. At the centre, each gets volume·0.5. Halfway out, A
            // gets √(0.5 + 0.125) ≈ 0.79 and the others √0.125 ≈ 0.35.
            var direction = Math.Min(1.0, position.Distance / ObservableScene.SceneRadius);
            foreach (var speaker in speakers)
            {
                var channel = speaker.ChannelNumber;
                weights[channel] = (float)(volume * Math.Sqrt((direction * directional[channel] * directional[channel]) + ((1 - direction) * even * even)));
            }

            return weights;
        }

        /// <summary>
        /// Maps any angle into [0, 360): -90 becomes 270 and 450 becomes 90.
        /// </summary>
        private static double Normalize(double angle)
        {
            angle %= 360.0;
            return angle < 0 ? angle + 360.0 : angle;
        }

        private void Pan(double angle, double[] gains)
        {
            if (speakers.Length == 1)
            {
                gains[speakers[0].ChannelNumber] = 1;
                return;
            }

            // Find the pair of neighbouring speakers (in angle order, wrapping round) that encloses the angle.
            for (var i = 0; i < speakers.Length; i++)
            {
                var left = speakers[i];
                var right = speakers[(i + 1) % speakers.Length];
                var from = Normalize(left.AngleDegrees);
                // The span from this speaker up to the next in angle order, wrapping from the last
                // back to the first. Two speakers at the same angle give 0, which is widened to a
                // full turn.
                var gap = Normalize(Normalize(right.AngleDegrees) - from);
                if (gap == 0)
                {
                    gap = 360;
                }

                var offset = Normalize(angle - from);
                if (offset <= gap)
                {
                    // cos² + sin² = 1 keeps the power constant. With speakers at 0 and 90 and an
                    // angle of 30, the fraction is π/6, so the gains are 0.866 and 0.5.
                    var fraction = offset / gap * Math.PI / 2;
                    gains[left.ChannelNumber] += Math.Cos(fraction);
                    gains[right.ChannelNumber] += Math.Sin(fraction);
                    return;
                }
            }
        }
    }
}
