using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Which kind of session it is.
    /// </summary>
    [DataContract]
    public enum SessionType
    {
        /// <summary>
        /// None (0) is the default before a session type is chosen.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        Exclusive,
        [EnumMember]
        ExclusiveWrite,
        [EnumMember]
        Interactive,
        [EnumMember]
        ReadOnly,
        [EnumMember]
        DeviceUpdate,
        [EnumMember]
        Dfi,
        [EnumMember]
        FirmwareImageWrite,
        /// <summary>
        /// Interactive session limited to the core (firmware-level) services.
        /// </summary>
        [EnumMember]
        CoreInteractive,
        /// <summary>
        /// The older name of the interactive session.
        /// </summary>
        Shared = 200,
        /// <summary>
        /// No session: the instrument is not connected.
        /// </summary>
        Uninitialized = 201,
        NotConnected = Uninitialized,
        General = 9,
        DfuServerUpdateSession = 10,
        SopiMaster = 11,
        NoSession = 12,
        Main = 13,
        Startup = 14,
        FittingCloudSession = 15,
        ConnectedUnsecured = 16,
        FittingSession = 17,
        ConnectedSecured = 18,
        ExclusiveProgramming = 19,
        Status,
        DFIMpFactory,
        DFIDutFactory,
        Maintenance = Exclusive,
        One = Interactive,
        HiEstablished = 23,
        HearingInstrumentSession = 24,
        NoHearingInstrumentSession = 25,
        HearingInstrumentPairingSession = 26,
        HearingInstrumentPermanentPairingSession = 27,
    }
}
