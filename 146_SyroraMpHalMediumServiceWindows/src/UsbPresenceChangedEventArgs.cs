/*
 * Immutable event data for a USB presence change: the device path plus a flag that is true on
 * insertion.
 */
using System;

namespace Syrora.MpHal.MediumService.Windows
{
    public class UsbPresenceChangedEventArgs : EventArgs
    {
        public UsbPresenceChangedEventArgs(string devicePath, bool inserted)
        {
            DevicePath = devicePath;
            Inserted = inserted;
        }

        public string DevicePath { get; }

        public bool Inserted { get; }
    }
}
