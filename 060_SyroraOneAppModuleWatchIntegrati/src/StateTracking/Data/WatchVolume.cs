using System;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data
{
    /// <summary>
    /// State of Apple Watch volume control of left and right HI.
    /// </summary>
    public abstract class WatchVolume
    {
        /// <summary>
        /// Initalizes new instance of <see cref="WatchVolume"/> class.
        /// </summary>
        /// <param name="leftVolume">Absolute integer level of left HI volume.</param>
        /// <param name="rightVolume">Absolute integer level of right HI volume.</param>
        /// <param name="leftMute">True if left HI volume is muted; otherwise false.</param>
        /// <param name="rightMute">True if right HI volume is muted; otherwise false.</param>
        /// <param name="leftMaxVolume">Absolute integer level of maximal left HI volume.</param>
        /// <param name="leftMinVolume">Absolute integer level of minimal left HI volume.</param>
        /// <param name="rightMaxVolume">Absolute integer level of maximal right HI volume.</param>
        /// <param name="rightMinVolume">Absolute integer level of minimal right HI volume.</param>
        protected WatchVolume(int? leftVolume, int? rightVolume, bool? leftMute, bool? rightMute,
                              int? leftMaxVolume, int? leftMinVolume, int? rightMaxVolume, int? rightMinVolume)
        {
            // The values are stored as given: no range check ties volume to min and max, and any
            // of them may be null when the instrument has not reported it yet.
            LeftVolume = leftVolume;
            RightVolume = rightVolume;
            LeftMute = leftMute;
            RightMute = rightMute;
            LeftMaxVolume = leftMaxVolume;
            LeftMinVolume = leftMinVolume;
            RightMaxVolume = rightMaxVolume;
            RightMinVolume = rightMinVolume;
        }

        /// <summary>
        /// Absolute integer level of left HI volume.
        /// </summary>
        public int? LeftVolume { get; }

        /// <summary>
        /// Absolute integer level of right HI volume.
        /// </summary>
        public int? RightVolume { get; }

        /// <summary>
        /// True if left HI volume is muted; otherwise false.
        /// </summary>
        public bool? LeftMute { get; }

        /// <summary>
        /// True if right HI volume is muted; otherwise false.
        /// </summary>
        public bool? RightMute { get; }

        /// <summary>
        /// Absolute integer level of maximal left HI volume.
        /// </summary>
        public int? LeftMaxVolume { get; }

        /// <summary>
        /// Absolute integer level of minimal left HI volume.
        /// </summary>
        public int? LeftMinVolume { get; }

        /// <summary>
        /// Absolute integer level of maximal right HI volume.
        /// </summary>
        public int? RightMaxVolume { get; }

        /// <summary>
        /// Absolute integer level of minimal right HI volume.
        /// </summary>
        public int? RightMinVolume { get; }

        /// <summary>
        /// True if left HI data includes volume, mute, max and min levels.
        /// </summary>
        public bool HasCompleteLeftHiData =>
            LeftVolume != null && LeftMinVolume != null && LeftMute != null && LeftMaxVolume != null;

        /// <summary>
        /// True if right HI data includes volume, mute, max and min levels.
        /// </summary>
        public bool HasCompleteRightHiData =>
            RightVolume != null && RightMinVolume != null && RightMute != null && RightMaxVolume != null;

        /// <summary>
        /// Printable summary of <see cref="WatchVolume"/> state.
        /// </summary>
        /// <returns>Human readable summary.</returns>
        public override string ToString()
        {
            // The hash code is appended so two log lines can be matched to the same state at a
            // glance; equal states print the same suffix even when they are different instances.
            return $"L: [volume:{LeftVolume} mute:{LeftMute} max:{LeftMaxVolume} min:{LeftMinVolume}] " +
                   $"R: [volume:{RightVolume} mute:{RightMute} max:{RightMaxVolume} min:{RightMinVolume}] #{GetHashCode()}";
        }

        /// <summary>
        /// Hash code of <see cref="WatchVolume"/> including all field state.
        /// </summary>
        /// <returns>Hash integer hash code.</returns>
        public override int GetHashCode()
        {
            // Every field that Equals compares goes into the hash, so equal states always hash
            // alike. Adding a field to one method without the other would break dictionary and
            // distinct-until-changed lookups.
            return HashCode.Combine(LeftVolume, RightVolume,
                                    LeftMute, RightMute,
                                    LeftMaxVolume, LeftMinVolume, RightMaxVolume, RightMinVolume);
        }

        /// <summary>
        /// Check if other object's equals the current <see cref="WatchVolume"/>.
        /// </summary>
        /// <param name="obj">Object to test equality to.</param>
        /// <returns>True if objects are equal; otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // The type test is against the base class, so a MainWatchVolume and a
            // TinnitusWatchVolume with the same eight values compare equal. Nullable Equals treats
            // two nulls as equal and null against a value as unequal.
            return obj is WatchVolume mv &&
                   LeftMute.Equals(mv.LeftMute) &&
                   LeftVolume.Equals(mv.LeftVolume) &&
                   LeftMaxVolume.Equals(mv.LeftMaxVolume) &&
                   LeftMinVolume.Equals(mv.LeftMinVolume) &&
                   RightMute.Equals(mv.RightMute) &&
                   RightVolume.Equals(mv.RightVolume) &&
                   RightMaxVolume.Equals(mv.RightMaxVolume) &&
                   RightMinVolume.Equals(mv.RightMinVolume);
        }
    }
}
