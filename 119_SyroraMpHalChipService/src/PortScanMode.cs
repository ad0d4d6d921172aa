using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Determines how to perform port scanning.
    /// </summary>
    [DataContract]
    public enum PortScanMode
    {
        /// <summary>
        /// Performs the scan using all known methods giving a complete result (e.g. autoconnect over usb, autoconnect over ble and already bonded over ble)
        /// </summary>
        [EnumMember]
        Discover,
        /// <summary>
        /// Performs the scanning only on already paired devices (e.g. already bonded over ble)
        /// </summary>
        [EnumMember]
        AlreadyBonded,
        /// <summary>
        /// Performs the scanning only on already connected devices (e.g. usb connected)
        /// </summary>
        [EnumMember]
        ConnectedInstruments,
        ScanForPorts = Discover,
        ScanForNewPorts = 4,
        DetectStoredPorts = ConnectedInstruments,
        Free = ScanForPorts,
        Broadcaster = ScanForPorts,
        AllKnownDevices = ScanForPorts,
        DiscoverableOnly = ScanForNewPorts,
        All = ScanForPorts,
    }
}
