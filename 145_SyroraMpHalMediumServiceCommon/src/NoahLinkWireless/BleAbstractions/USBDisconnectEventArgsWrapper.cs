/*
 * Event data carrying the reason for a USB disconnect; the reason can be reset only from inside
 * this assembly.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// Wraps NoahLink_Wireless_Device_API.USBDisconnectEventArgs
    /// </summary>
    public class USBDisconnectEventArgsWrapper
    {
        public USBDisconnectEventArgsWrapper(UsbDisconnectReasonWrapper reason)
        {
            Reason = reason;
        }

        public UsbDisconnectReasonWrapper Reason { get; internal set; }
    }
}
