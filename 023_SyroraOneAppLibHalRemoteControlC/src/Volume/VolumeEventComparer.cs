/*
 * Treats two VolumeEvents as equal when value, side and source all match; two nulls are equal, and
 * a null never equals an event.
 */
using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    public sealed class VolumeEventComparer : IEqualityComparer<VolumeEvent>
    {
        public bool Equals(VolumeEvent? x, VolumeEvent? y)
        {
            return
                x?.Value == y?.Value &&
                x?.Side == y?.Side &&
                x?.VolumeSource == y?.VolumeSource;
        }

        public int GetHashCode(VolumeEvent obj)
        {
            return HashCode.Combine(obj.Value, obj.Side, obj.VolumeSource);
        }
    }
}
