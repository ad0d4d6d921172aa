using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data
{
    /// <summary>
    /// Volume state of Apple Watch's tinnitus volume control of left and right HI.
    /// </summary>
    public sealed class TinnitusWatchVolume : WatchVolume
    {
        /// <summary>
        /// Initalizes new instance of <see cref="TinnitusWatchVolume"/>.
        /// </summary>
        /// <param name="leftVolume">Absolute integer level of left HI volume.</param>
        /// <param name="rightVolume">Absolute integer level of right HI volume.</param>
        /// <param name="leftMute">True if left HI volume is muted; otherwise false.</param>
        /// <param name="rightMute">True if right HI volume is muted; otherwise false.</param>
        /// <param name="leftMaxVolume">Absolute integer level of maximal left HI volume.</param>
        /// <param name="leftMinVolume">Absolute integer level of minimal left HI volume.</param>
        /// <param name="rightMaxVolume">Absolute integer level of maximal right HI volume.</param>
        /// <param name="rightMinVolume">Absolute integer level of minimal right HI volume.</param>
        public TinnitusWatchVolume(int? leftVolume, int? rightVolume, bool? leftMute, bool? rightMute,
                               int? leftMaxVolume, int? leftMinVolume, int? rightMaxVolume, int? rightMinVolume)
            : base(leftVolume, rightVolume, leftMute, rightMute,
                  leftMaxVolume, leftMinVolume, rightMaxVolume, rightMinVolume)
        {
        }
    }
}
