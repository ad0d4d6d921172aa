/*
 * Event data that hands a scanned BLE device wrapper to subscribers; BleDevice returns the
 * constructor's wrapper unchanged, and it cannot be replaced.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    public class ScannedDeviceUpdateEventArgsWrapper
    {
        private readonly IBleDeviceWrapper bleDeviceWrapper;

        public ScannedDeviceUpdateEventArgsWrapper(IBleDeviceWrapper bleDeviceWrapper)
        {
            this.bleDeviceWrapper = bleDeviceWrapper;
        }

        public IBleDeviceWrapper BleDevice
        {
            get
            {
                return this.bleDeviceWrapper;
            }
        }
    }
}
