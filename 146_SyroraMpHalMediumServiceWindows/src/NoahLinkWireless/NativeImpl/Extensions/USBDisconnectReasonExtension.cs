/*
 * Translates USB disconnect reasons between the shared UsbDisconnectReasonWrapper and the Nibelung
 * and Nibelung2 native enums in both directions, with one method per direction and library.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using UsbDisconnectCPD = Nibelung.CPD.Device.UsbDisconnectReason;
using UsbDisconnectCPD2 = Nibelung2.CPD.Device.UsbDisconnectReason;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl.Extensions
{
    static class USBDisconnectReasonExtension
    {
        /// <summary>
        /// The two named reasons are mapped by name, which holds even if the two enums give them
        /// different numbers.
        /// </summary>
        public static UsbDisconnectCPD ToUsbDisconnectReason(this UsbDisconnectReasonWrapper val)
        {
            switch (val)
            {
                case UsbDisconnectReasonWrapper.BluetoothConnectRequest:
                    return UsbDisconnectCPD.BluetoothConnectRequest;
                case UsbDisconnectReasonWrapper.OtaConnectRequest:
                    return UsbDisconnectCPD.OtaConnectRequest;
                default:
                    // Any other reason is cast by number, so a reason missing from the native enum
                    // becomes an unnamed native value rather than an error.
                    return (UsbDisconnectCPD) val;
            }
        }

        /// <summary>
        /// Inverse of ToUsbDisconnectReason; a native reason outside the two cases keeps its number
        /// in the wrapper.
        /// </summary>
        public static UsbDisconnectReasonWrapper ToUsbDisconnectReasonWrapper(this UsbDisconnectCPD val)
        {
            switch (val)
            {
                case UsbDisconnectCPD.BluetoothConnectRequest:
                    return UsbDisconnectReasonWrapper.BluetoothConnectRequest;
                case UsbDisconnectCPD.OtaConnectRequest:
                    return UsbDisconnectReasonWrapper.OtaConnectRequest;
                 default:
                    return (UsbDisconnectReasonWrapper) val;
            }
        }

        /// <summary>
        /// Same two name-based cases as ToUsbDisconnectReason, targeting Nibelung2.
        /// </summary>
        public static UsbDisconnectCPD2 ToUsbDisconnectCPD2Reason(this UsbDisconnectReasonWrapper val)
        {
            switch (val)
            {
                case UsbDisconnectReasonWrapper.BluetoothConnectRequest:
                    return UsbDisconnectCPD2.BluetoothConnectRequest;
                case UsbDisconnectReasonWrapper.OtaConnectRequest:
                    return UsbDisconnectCPD2.OtaConnectRequest;
                default:
                    return (UsbDisconnectCPD2)val;
            }
        }

        /// <summary>
        /// Inverse of ToUsbDisconnectCPD2Reason, with the same numeric fallback.
        /// </summary>
        public static UsbDisconnectReasonWrapper ToUsbDisconnectCPD2ReasonWrapper(this UsbDisconnectCPD2 val)
        {
            switch (val)
            {
                case UsbDisconnectCPD2.BluetoothConnectRequest:
                    return UsbDisconnectReasonWrapper.BluetoothConnectRequest;
                case UsbDisconnectCPD2.OtaConnectRequest:
                    return UsbDisconnectReasonWrapper.OtaConnectRequest;
                default:
                    return (UsbDisconnectReasonWrapper)val;
            }
        }

    }
}
