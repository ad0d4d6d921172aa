/*
 * Holds an immutable snapshot of a sound manager's playback status, sound id, looping flag, volume
 * and mute flag, compared by value through Equals and the == and != operators, with a hash built
 * from the same fields.
 */
using System;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public struct SoundManagerStatus : IEquatable<SoundManagerStatus>
    {
        public SoundPlaybackStatus PlaybackStatus { get; }

        public string SoundId { get; }

        public bool Looping { get; }

        public double Volume { get; }

        public bool IsMuted { get; }

        public SoundManagerStatus(SoundPlaybackStatus playbackStatus, string soundId, bool looping, double volume, bool isMuted)
        {
            PlaybackStatus = playbackStatus;
            SoundId = soundId;
            Looping = looping;
            Volume = volume;
            IsMuted = isMuted;
        }

        public override bool Equals(object obj)
        {
            // A null or any other type gives false before unboxing.
            if (!(obj is SoundManagerStatus))
            {
                return false;
            }

            SoundManagerStatus other = (SoundManagerStatus)obj;
            return Equals(other);
        }

        public bool Equals(SoundManagerStatus other)
        {
            // Two null SoundIds count as equal; double.Epsilon is the smallest positive double, so
            // only identical volumes match, and 0.5 against 0.5000001 fails.
            return PlaybackStatus == other.PlaybackStatus && string.Equals(SoundId, other.SoundId) &&  Looping == other.Looping && Math.Abs(Volume - other.Volume) < double.Epsilon && IsMuted == other.IsMuted;
        }

        public static bool operator == (SoundManagerStatus left, SoundManagerStatus right)
        {
            return left.Equals(right);
        }

        public static bool operator != (SoundManagerStatus left, SoundManagerStatus right)
        {
            return !left.Equals(right);
        }

        public override int GetHashCode()
        {
            int hashCode = PlaybackStatus.GetHashCode();

            // A null SoundId adds nothing, leaving the hash to the other four fields.
            if (SoundId != null)
            {
                hashCode ^= SoundId.GetHashCode();
            }

            hashCode ^= Looping.GetHashCode();
            hashCode ^= Volume.GetHashCode();
            hashCode ^= IsMuted.GetHashCode();

            return hashCode;
        }
    }
}
