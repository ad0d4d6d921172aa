/*
 * Shared status enums, delegates and event data for the device API. Many enums give several names
 * to one number; such aliases compare equal because they are the same value.
 */
using System;

namespace Galmeria.Cosmos
{
    public enum EExceptionCodes : int
    {
        NOT_SET = 0,

        DEVICE_BUSY
    }


    /// <summary>
    /// PowerOff gets 1 by counting on from Success, and the explicit 2 and 3 follow it. A member
    /// inserted before PowerOff would push it onto Fail's value.
    /// </summary>
    public enum ConnectHIStatus : int
    {
        Success = 0,

        PowerOff,
        // Names the callers use.
        Fail = 2, NoNearlink = 3,
    }

    public enum DisconnectHIStatus : int
    {
        Success = 0,

        PowerOff,
        // Names the callers use.
        NotConnected = 2, NoNearlink = 3,
    }

    /// <summary>
    /// Failed and Error are the same value as Failure (2), so a switch can hold only one case label
    /// among them; the compiler rejects the others as duplicates.
    /// </summary>
    public enum EConnectStatus : int
    {
        Success = 0,
        AlreadyConnected,
        Failure,
        // Names the callers use.
        Successful = Success, Connected = AlreadyConnected, Failed = Failure, Error = Failure, NotConnected = 3, Refused = 4, NotSupported = 5, Executed = 6,
    }

    public enum EConnectionType : int
    {
        USB = 0,
        BT
    }
    /// <summary>
    /// When a value has several names, Enum.ToString may return any of them, so 1 can print as App
    /// instead of MODE_APPLICATION. Compare values, not names.
    /// </summary>
    public enum EDeviceMode : int
    {
        MODE_BOOTLOADER = 0,
        MODE_APPLICATION,
        MODE_SERVICE,

        MODE_UNKNOWN = 255, // Used internally only - never returned from Nautilus.

        // Names the device families use for the same modes.
        Bootloader = MODE_BOOTLOADER, Boot = MODE_BOOTLOADER, BootloaderMode = MODE_BOOTLOADER, DEVICEMODE_BOOTLOADER = MODE_BOOTLOADER, Loader = MODE_BOOTLOADER,
        Application = MODE_APPLICATION, App = MODE_APPLICATION, APP = MODE_APPLICATION, ApplicationMode = MODE_APPLICATION,
        Service = MODE_SERVICE, ServiceMode = MODE_SERVICE, DEVICEMODE_SERVICE = MODE_SERVICE, ueBridge = MODE_SERVICE,
        Dfu = 3, DfuMode = Dfu,
        // Family mode names with their own values.
        DancePad = 200, OperationalMode = 201, Run = 203, Button = 204, Developer = 205,
        Engineering = 207, NJET = 211, Upgrader = 212,
        // Olympus/Luna and Enlil name their application and service images so: their firmware upgrades
        // run the service image and then need the Aurora parts these modes gate.
        Normal = MODE_APPLICATION, Maintenance = MODE_SERVICE, BootLab = MODE_SERVICE, Feitian = MODE_SERVICE,
        last = 4,
        Unknown = MODE_UNKNOWN, UNKNOWN = MODE_UNKNOWN, Invalid = MODE_UNKNOWN,
    }

    /// <summary>
    /// Every name maps to either 0 or 1, so a test against Ok, Good or Pass behaves exactly like a
    /// test against DEVICE_INTEGRITY_OK.
    /// </summary>
    public enum DeviceIntegrity : int
    {
        DEVICE_INTEGRITY_OK = 0,
        DEVICE_INTEGRITY_ERROR,
        // Names the callers use.
        Ok = DEVICE_INTEGRITY_OK, Available = DEVICE_INTEGRITY_OK, Good = DEVICE_INTEGRITY_OK, Integrety_Good = DEVICE_INTEGRITY_OK, Pass = DEVICE_INTEGRITY_OK, BootOsOk = DEVICE_INTEGRITY_OK, Corrupt = DEVICE_INTEGRITY_ERROR, NotAvailable = DEVICE_INTEGRITY_ERROR, Bad = DEVICE_INTEGRITY_ERROR, Integrety_Unsafe_To_Update = DEVICE_INTEGRITY_ERROR, MustBoot = DEVICE_INTEGRITY_ERROR, RebootedInWrongMode = DEVICE_INTEGRITY_ERROR,
    }
    public delegate void HciEvent(byte eventCode, byte[] parameters);

    public delegate void HqCommand(ushort varId, ushort[] payload);

    /// <summary>
    /// Each member is a single bit, and members combine with |: for example, Read | Notify is 0x12.
    /// Test a property with HasFlag or a mask.
    /// </summary>
    [Flags]
    public enum GattCharacteristicProperties : byte
    {
        Broadcast           = 0x01,
        Read                = 0x02,
        WriteWithoutResponse = 0x04,
        Write               = 0x08,
        Notify              = 0x10,
        Indicate            = 0x20,
        AuthWrites          = 0x40,
        Extended            = 0x80,
    }

    public enum DeveloperLogReadEntriesStatus : byte
    {
        READENTRIESSTATUS_EMPTY = 0,
        READENTRIESSTATUS_OK,
        READENTRIESSTATUS_DATALOST,
        READENTRIESSTATUS_BADID
    }

    /// <summary>
    /// Values 0 to 3 are counted implicitly, and the aliases carry on from 4. Failed equals
    /// NautilusCallFailed (2).
    /// </summary>
    public enum EConnectionKickStatus : int
    {
        Success = 0,
        Disconnected,
        NautilusCallFailed,
        BadStatusValue,
        // Names the callers use.
        Successfully = Success, Failed = NautilusCallFailed, Blocked = 4, NotSupported = 5, Unknown = 6, Executed = 7, UnableToKick = 8,
    }

    /// <summary>
    /// Wraps one string for EventHandler-style events; EventString can still be set after
    /// construction.
    /// </summary>
    public class StringEventArgs : EventArgs
    {
        public string EventString { get; set; }

        public StringEventArgs(string value)
        {
            this.EventString = value;
        }
    }

    /// <summary>
    /// Fields left unset keep their defaults: 0, a zero TimeSpan and a null description.
    /// </summary>
    public class FirmwareProgressEventArgs : EventArgs
    {
        public int Percentage;

        public TimeSpan TimeRemaining;

        public int CurrentSection;

        public int CurrentSectionPercentage;

        public int TotalSections;

        public string CurrentDescription;
    }

    /// <summary>
    /// sErrorMessage starts empty, so it is not null unless a handler sets it to null; eException
    /// has no default.
    /// </summary>
    public class UpgradeFailedEventArgs : EventArgs
    {
        public Exception eException;
        public string sErrorMessage = String.Empty;
    }
}
