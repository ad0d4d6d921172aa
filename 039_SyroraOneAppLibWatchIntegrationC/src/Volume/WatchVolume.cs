/*
 * Immutable left and right volume snapshots whose fields may each be missing, with three sealed
 * kinds that add nothing to the shared base. The base holds the current value, mute state and max
 * and min limits per side, reports whether a side has all four, and defines value equality over
 * all eight fields. Equality and hashing are defined on the base, so the kind of snapshot takes no
 * part in a comparison.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume
{
    public abstract class WatchVolume
    {
        protected WatchVolume(int? leftVolume, int? rightVolume, bool? leftMute, bool? rightMute, int? leftMaxVolume, int? leftMinVolume, int? rightMaxVolume, int? rightMinVolume)
        {
            LeftVolume = leftVolume;
            RightVolume = rightVolume;
            LeftMute = leftMute;
            RightMute = rightMute;
            LeftMaxVolume = leftMaxVolume;
            LeftMinVolume = leftMinVolume;
            RightMaxVolume = rightMaxVolume;
            RightMinVolume = rightMinVolume;
        }

        public int? LeftVolume { get; }
        public int? RightVolume { get; }
        public bool? LeftMute { get; }
        public bool? RightMute { get; }
        public int? LeftMaxVolume { get; }
        public int? LeftMinVolume { get; }
        public int? RightMaxVolume { get; }
        public int? RightMinVolume { get; }

        /// <summary>
        /// True only when all four left values are non-null; a single missing limit, such as a null
        /// min, makes it false even if the volume and mute are known.
        /// </summary>
        public bool HasCompleteLeftHiData => LeftVolume != null&& LeftMinVolume != null && LeftMute != null && LeftMaxVolume != null;
        public bool HasCompleteRightHiData => RightVolume != null && RightMinVolume != null && RightMute != null && RightMaxVolume != null;

        public override string ToString()
        {
            // The trailing hash code is built from the same eight fields, so two equal snapshots
            // print the same suffix.
            return $"L: [volume:{LeftVolume} mute:{LeftMute} max:{LeftMaxVolume} min:{LeftMinVolume}] R: [volume:{RightVolume} mute:{RightMute} max:{RightMaxVolume} min:{RightMinVolume}] #{GetHashCode()}";
        }

        public override int GetHashCode()
        {
            // Hashes exactly the fields that Equals compares, which keeps equal objects on equal
            // hashes.
            return System.HashCode.Combine(LeftVolume, RightVolume, LeftMute, RightMute, LeftMaxVolume, LeftMinVolume, RightMaxVolume, RightMinVolume);
        }

        public override bool Equals(object? obj)
        {
            if (obj is not WatchVolume objA)
                return false;

            // The type check accepts any WatchVolume, so a MainWatchVolume and a
            // StreamingWatchVolume with identical values compare equal; a null field equals only a
            // null field.
            return LeftMute == objA.LeftMute && LeftVolume == objA.LeftVolume && LeftMaxVolume == objA.LeftMaxVolume && LeftMinVolume == objA.LeftMinVolume &&
                   RightMute == objA.RightMute && RightVolume == objA.RightVolume && RightMaxVolume == objA.RightMaxVolume && RightMinVolume == objA.RightMinVolume;
        }
    }

    /// <summary>
    /// This kind and the two below differ only by type, letting callers tell the snapshots apart by
    /// class.
    /// </summary>
    public sealed class MainWatchVolume : WatchVolume
    {
        public MainWatchVolume(int? leftVolume, int? rightVolume, bool? leftMute, bool? rightMute, int? leftMaxVolume, int? leftMinVolume, int? rightMaxVolume, int? rightMinVolume)
            : base(leftVolume, rightVolume, leftMute, rightMute, leftMaxVolume, leftMinVolume, rightMaxVolume, rightMinVolume)
        {
        }
    }

    public sealed class TinnitusWatchVolume : WatchVolume
    {
        public TinnitusWatchVolume(int? leftVolume, int? rightVolume, bool? leftMute, bool? rightMute, int? leftMaxVolume, int? leftMinVolume, int? rightMaxVolume, int? rightMinVolume)
            : base(leftVolume, rightVolume, leftMute, rightMute, leftMaxVolume, leftMinVolume, rightMaxVolume, rightMinVolume)
        {
        }
    }

    public sealed class StreamingWatchVolume : WatchVolume
    {
        public StreamingWatchVolume(int? leftVolume, int? rightVolume, bool? leftMute, bool? rightMute, int? leftMaxVolume, int? leftMinVolume, int? rightMaxVolume, int? rightMinVolume)
            : base(leftVolume, rightVolume, leftMute, rightMute, leftMaxVolume, leftMinVolume, rightMaxVolume, rightMinVolume)
        {
        }
    }
}
