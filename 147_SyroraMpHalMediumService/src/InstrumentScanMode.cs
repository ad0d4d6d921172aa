using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     BLE instrument scanning, can be set to discover and bond to new, otherwise only already bonded instruments will
    ///     show
    /// </summary>
    [DataContract]
    public enum InstrumentScanMode
    {
        /// <summary>
        ///     Allows the medium service to send out Bluetooth advertisements
        /// </summary>
        [EnumMember] DiscoverInstruments,

        /// <summary>
        ///     Only scans for bonded instruments without advertising
        /// </summary>
        [EnumMember] AlreadyBondedInstruments,
        ScanForNewInstruments = 2,
        ScanForAllInstrument = 3,
        BleSingleScan = 4,

        // Names the medium controllers use.
        Default = 200,
        DiscoverDevices = DiscoverInstruments,
        CommunicationInterface = 201,
        ScanAll = ScanForAllInstrument,
        FastAndAll = 202,
    }
}
