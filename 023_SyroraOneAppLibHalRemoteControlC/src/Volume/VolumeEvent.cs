/*
 * Event reporting one side's volume value for a given VolumeSource; VolumeEventComparer compares
 * instances by these fields.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    public sealed class VolumeEvent : HiEvent
    {
        public VolumeEvent(
            Side side,
            int value,
            VolumeSource volumeSource) : base(side)
        {
            Value = value;
            VolumeSource = volumeSource;
        }

        public int Value { get; }
        public VolumeSource VolumeSource { get; }
    }
}
