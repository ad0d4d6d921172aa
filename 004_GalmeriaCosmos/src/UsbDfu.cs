using System;
using System.Runtime.InteropServices;

namespace Galmeria.Cosmos
{
    public static class UsbDfu
    {
        public const int DFU_SUFFIX_SIZE = 16;

        public const byte DFU_INTERFACE_CLASS          = 0xFE; // Application Specific Class Code
        public const byte DFU_INTERFACE_SUB_CLASS      =    1; // Device Firmware Upgrade Code
        public const byte DFU11_RUNTIME_INTERFACE_PROTOCOL = 1; // DFU mode, when the device operates in normal run-time mode.
        public const byte DFU11_DFU_INTERFACE_PROTOCOL =     2; // DFU mode, when the device operates in DFU mode.

        public const byte DFU_FUNCTIONAL           =    0x21; // DFU functional descriptor type.
        public const byte DFU_DETACH               =    0x00; // DFU detach request code, used for switching to DFU mode
        public const byte DFU_DNLOAD               =    0x01; // DFU download request code.
        public const byte DFU_GETSTATUS            =    0x03; // DFU get status request code.
        public const byte DFU_CLRSTATUS            =    0x04; // DFU clear status request code.
        public const byte DFU_GETSTATE             =    0x05; // DFU get state request code.
        public const byte DFU_ABORT                =    0x06; // DFU abort request code.

        public static Boolean IsDFUMode(Win32Helper.USB_DEVICE_DESCRIPTOR deviceDesc, Win32Helper.USB_INTERFACE_DESCRIPTOR ifaceDesc)
        {
            // A DFU-mode device reports class, subclass and protocol 0 at the device level and
            // names itself only through its interface, which must use protocol 2. A device in
            // run-time mode with protocol 1 returns false here.
            return ((deviceDesc.bDeviceClass    == 0x00                       ) &&
                    (deviceDesc.bDeviceSubClass == 0x00                       ) &&
                    (deviceDesc.bDeviceProtocol == 0x00                       ) &&
                    (ifaceDesc.bInterfaceClass  == DFU_INTERFACE_CLASS        ) &&
                    (ifaceDesc.bInterfaceSubClass == DFU_INTERFACE_SUB_CLASS  ) &&
                    (ifaceDesc.bInterfaceProtocol == DFU11_DFU_INTERFACE_PROTOCOL));
        }
        // 22.1.1 (0x21)
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DFUFunctionalDescriptor
        {
	        public  byte bLength;
	        public  byte bDescriptorType;
	        public DFUAttributes  bmAttributes;
	        public  ushort wDetachTimeout;
	        public  ushort wTransferSize;
	        public  ushort bcdDFUVersion;
        }

        /// <summary>
        /// The bits can be combined; test each one with a mask, because a descriptor may set
        /// several at once.
        /// </summary>
        [Flags]
        public enum DFUAttributes : byte
	    {
  	        bitCanDnload             = 0x01,
  	        bitCanUpload             = 0x02,
  	        bitManifestationTolerant = 0x04,
  	        bitWillDetach            = 0x08,
            // Names the callers use.
            DFU_ATTR_CAN_DOWNLOAD = bitCanDnload, DFU_ATTR_CAN_UPLOAD = bitCanUpload, DFU_ATTR_MANIFESTATION_TOLERANT = bitManifestationTolerant, DFU_ATTR_CAN_DETACH = bitWillDetach,
        }

        // 6.1.2 DFU_GETSTATUS
        public struct DFUStatus
        {
  	        public DeviceStatus bStatus;
  	        /// <summary>
  	        /// Sequential layout is not declared here and bwPollTimeout is a 32-bit field, so this
  	        /// struct does not match the 6-byte DFU_GETSTATUS reply byte for byte; the reply has to
  	        /// be unpacked field by field, with the timeout built from three bytes.
  	        /// </summary>
  	        public UInt32 bwPollTimeout; // 24 bit field, Minimum time 
                                         //  (in milliseconds) that the host
                                         //  should wait before sending a subsequent
                                         //  DFU_GETSTATUS request.
  	        public DeviceState bState;
            public byte iString;  // Index of status description in string table.
        }



        /// <summary>
        /// These values follow the order of the DFU status codes starting at zero (OK = 0,
        /// errSTALLEDPKT = 15), so a status byte can be cast to this enum directly. Reordering the
        /// members breaks that mapping.
        /// </summary>
        public enum DeviceStatus : byte
        {
		    // No error condition is present.
  	        OK,
	        // File is not targeted for use by this device.
  	        errTARGET,
	        // File fails verification (alternatively: decryption).
  	        errFILE,
	        // Device is unable to write memory.
  	        errWRITE,
	        // Memory erase function failed.
  	        errERASE,
	        // Memory erase check failed.
  	        errCHECK_ERASED,
	        // Program memory function failed.
  	        errPROG,
	        // Programmed memory failed verification.
  	        errVERIFY,
	        // Invalid address (DFU_DNLOAD) or unaligned blocknum (DFU_UPLOAD) received.
  	        errADDRESS,
	        // Received DFU_DNLOAD with wLength = 0, but device does not think it has all of the data yet.
  	        errNOTDONE,
	        // Device's firmware is corrupt. It cannot return to run-time (non-DFU) operations.
  	        errFIRMWARE,
	        // Vendor-specific error.
  	        errVENDOR,
	        // Device or iface detects unexpected USB reset signaling.
  	        errUSBR,
	        // Device detects unexpected power on reset.
  	        errPOR,
	        // Something went wrong, but the device does not know what it was.
  	        errUNKNOWN,
	        // Device stalled an unexpected request.
  	        errSTALLEDPKT,
            // Names the callers use.
            dfuOK = OK,
        }


        /// <summary>
        /// As with DeviceStatus, the order matters: appIDLE = 0 up to dfuERROR = 10, matching the
        /// state byte the device returns.
        /// </summary>
        public enum DeviceState : byte
        {
  	// Device State Codes
  	    appIDLE,
  	    appDETACH,
  	    dfuIDLE,
  	    dfuDNLOAD_SYNC,
  	    dfuDNBUSY,
  	    dfuDNLOAD_IDLE,
  	    dfuMANIFEST_SYNC,
  	    dfuMANIFEST,
  	    dfuMANIFEST_WAIT_RESET,
  	    dfuUPLOAD_IDLE,
  	    dfuERROR,
             // Names the callers use.
             dfuMANIFESTsync = dfuMANIFEST_SYNC, dfuMANIFESTWAITReset = dfuMANIFEST_WAIT_RESET,
         }


    }
}
