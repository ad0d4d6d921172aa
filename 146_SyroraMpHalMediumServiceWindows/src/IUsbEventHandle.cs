/*
 * Raises UsbPresenceChangedEvent once listening is started; stop listening or dispose to end it.
 */
using System;

namespace Syrora.MpHal.MediumService.Windows
{
    public interface IUsbEventHandle : IDisposable
    {

        void StartUsbListening();

        void StopUsbListening();


        event EventHandler<UsbPresenceChangedEventArgs> UsbPresenceChangedEvent;
    }
}
