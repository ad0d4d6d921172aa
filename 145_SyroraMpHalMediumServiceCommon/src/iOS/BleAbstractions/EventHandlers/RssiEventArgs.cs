/*
 * Carries a signal-strength reading and its error for the peripheral's RssiUpdated event.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class RssiEventArgs
    {
        public RssiEventArgs(int rssi, IPeripheralError error)
        {
            Rssi = rssi;
            Error = error;
        }

        public int Rssi { get; }

        public IPeripheralError Error { get; }
    }
}
