/*
 * Event reporting whether one side is muted, together with the VolumeSource that the mute state
 * applies to.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    public sealed class MuteEvent : HiEvent
    {
        public MuteEvent(
            Side side,
            bool isMuted,
            VolumeSource volumeSource) : base(side)
        {
            IsMuted = isMuted;
            VolumeSource = volumeSource;
        }

        public bool IsMuted { get; }
        public VolumeSource VolumeSource { get; }
    }
}
