/*
 * Enumerations shared by the connection-manager interface and its event arguments. Several enums
 * give two names to one value, so equality tests cannot tell the aliases apart and ToString or a
 * debugger may show either name. In the enums marked DataContract, only members with EnumMember
 * belong to the contract, and DataContractSerializer refuses to write the values of the other
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Implicit values run without gaps from None at 0 to EbleDongleNightOut at 13, and the
    /// explicit numbers continue from Unknown at 14 to BondedDeviceTypePsKey at 41.
    /// </summary>
    public enum BondedDeviceType
    {
        None,
        HearingInstrument,
        RemoteControl,
        Tv,
        NewtMicControl,
        AudioClip,
        FittingDongle,
        IDevice,
        NewtMicStreaming,
        Asha,
        Eble,
        EbleDongle,
        EbleDongleEpos,
        EbleDongleNightOut,
        Unknown = 14,
        Mobile = 15,
        TwoLeftHIs = 16,
        TwoRightHIs = 17,
        LeftHI = 18,
        RightHI = 19,
        LeftEarbud = 20,
        RightEarbud = 21,
        LeftHiAndRightEarbud = 22,
        LeftEarbudAndRightHi = 23,
        TwoHIs = 24,
        TwoEarbuds = 25,
        Unclassified = 26,
        ExternalDevice = 27,
        BondedDeviceTypeA2DP = 28,
        BondedDeviceTypeAAPBLE = 29,
        BondedDeviceTypeAGFP = 30,
        BondedDeviceTypeAGFPAndAAPPreferAap = 31,
        BondedDeviceTypeAGFPAndAAPPreferEfp = 32,
        BondedDeviceTypeAGFPAndMFiPreferEfp = 33,
        BondedDeviceTypeAGFPAndMFiPreferMfi = 34,
        BondedDeviceTypeASAiAP = 35,
        BondedDeviceTypeDFUBLE = 36,
        BondedDeviceTypeEncryptedHA = 37,
        BondedDeviceTypeHA = 38,
        BondedDeviceTypeIAP = 39,
        BondedDeviceTypeMFi = 40,
        BondedDeviceTypePsKey = 41
    }

	public enum BleReconnectionStrategy
	{
		Implicit,
		Explicit,
		Undefined
	}

	/// <summary>
	/// BleConnected and BleDisconnected are aliases of 0 and 1, not extra states.
	/// </summary>
	public enum BleConnectionState
    {
        Connected,
        Disconnected,
        BleConnected = Connected,
        BleDisconnected = Disconnected
    }

    /// <summary>
    /// Ready is 0 and the four Wrong members are 1 to 4, each with a ValidationFailed alias; NoApp
    /// is 5 and Success is 200, so Ready and Success are different values.
    /// </summary>
    public enum HIAppStateValidationResult
    {
        Ready,
        WrongApplicationType,
        WrongBootState,
        WrongUpdateStatus,
        ActiveUpdate,
        Success = 200,
        AppTypeValidationFailed = WrongApplicationType,
        BootStateValidationFailed = WrongBootState,
        DfuUpdateStatusValidationFailed = WrongUpdateStatus,
        DfuActiveUpdateValidationFailed = ActiveUpdate,
        NoApp = 5,
    }

	public enum ReconnectType
    {
        Gatt,
        UTL,
        Verify,
        Restore,
        Memory,
        FittingId,
        Standard = 6,
        Online = 7
    }

	/// <summary>
	/// None, Bonding and Bonded (0 to 2) are the only contract members; Initialized is 3, and
	/// NotStarted and Completed sit at 200 and 201.
	/// </summary>
	[DataContract]
	public enum BondingState
	{
		[EnumMember]
		None,
		[EnumMember]
		Bonding,
		[EnumMember]
		Bonded,
		NotStarted = 200,
		Initialized = 3,
		Completed = 201
	}

	/// <summary>
	/// Each named member is one bit, so states combine with bitwise OR and are tested with a mask
	/// or HasFlag; None is 0, and HasFlag(None) is true for any value. Bits 13 to 18 are unused.
	/// ReadyForSessionStart is 1 &lt;&lt; 31 in an int enum, which is int.MinValue, a negative
	/// number.
	/// </summary>
	[DataContract]
	[Flags]
	public enum CommunicationStates
	{
		[EnumMember]
		None = 0,
		[EnumMember]
		Ready = 1 << 0,
		[EnumMember]
		Busy = 1 << 1,
		[EnumMember]
		AudibleSettingsUpdateStarted = 1 << 2,
		[EnumMember]
		AudibleSettingsUpdateCompleted = 1 << 3,
		[EnumMember]
		BackgroundOperationPending = 1 << 4,
		[EnumMember]
		BackgroundOperationStarted = 1 << 5,
		[EnumMember]
		BackgroundOperationStopped = 1 << 6,
		[EnumMember]
		BackgroundOperationCompleted = 1 << 7,
		[EnumMember]
		FlushPending = 1 << 8,
		[EnumMember]
		FlushStarted = 1 << 9,
		[EnumMember]
		FlushCompleted = 1 << 10,
		[EnumMember]
		FlushFailed = 1 << 11,
		[EnumMember]
		BackgroundOperationNotNecessary = 1 << 12,
		// States the hardware-abstraction facade maps to Phoenix.
		NotReady = 1 << 19, Closed = 1 << 20, Closing = 1 << 21, Faulted = 1 << 22, Opened = 1 << 23, Opening = 1 << 24,
		FaultedModulesSkipped = 1 << 25, Faulting = 1 << 26, SimulationReady = 1 << 27, OtaStarted = 1 << 28, OtaFailed = 1 << 29,
		OtaFinished = 1 << 30, ReadyForSessionStart = 1 << 31
	}

	/// <summary>
	/// Only Exclusive (0) and Interactive (1) are contract members; Maintenance aliases 0, while
	/// DetectAndConnect, Normal and BleAuthenticateFirst all alias 1. ResetToFactorySettings is 2
	/// and Reboot is 4, so 3 has no name.
	/// </summary>
	[DataContract]
	public enum ConnectionOption
	{
		[EnumMember]
		Exclusive,
		[EnumMember]
		Interactive,
		Maintenance = Exclusive,
		DetectAndConnect = Interactive,
		Normal = Interactive,
		ResetToFactorySettings = 2,
		BleAuthenticateFirst = Interactive,
		Reboot = 4
	}

	/// <summary>
	/// Implicit values run from Initialized at 0 to Failed at 12, and the explicit ones from OK at
	/// 13 to 22, so the range has no gaps.
	/// </summary>
	[DataContract]
	public enum ConnectionState
	{
		[EnumMember]
		Initialized,
		[EnumMember]
		Connected,
		[EnumMember]
		Disconnected,
		[EnumMember]
		Closed,
		[EnumMember]
		Error,
		[EnumMember]
		Disconnecting,
		[EnumMember]
		Closing,
		[EnumMember]
		Open,
		[EnumMember]
		InitializedWTaget,
		[EnumMember]
		DeviceUpdate,
		Connecting,
		Ready,
		Failed,
		// States the hardware-abstraction facade maps to Phoenix.
		OK = 13, InstrumentCommunicationFailure = 14, NotListeningForInstrument = 15, InstrumentNotPresent = 16, OnlyPartialInstrumentPresent = 17,
		IncompatibleInstrument = 18, ConnectionFailed = 19, NotConnected = 20, CommunicationFaulted = 21, CommunicationModuleFaulted = 22,
	}

	[DataContract]
	public enum DetectionState
	{
		[EnumMember]
		Started,
		[EnumMember]
		Completed,
		[EnumMember]
		Aborted,
		Failed,
		// Detection loop states the hardware-abstraction facade maps to Phoenix.
		NoDetectionLoopRunning = 4, DetectionLoopRunning = 5, DetectionLoopPaused = 6,
	}

	/// <summary>
	/// Every number from 0 to 17 is used, but in declaration order only up to HardReset at 5;
	/// NoReset stands apart at 200.
	/// </summary>
	[DataContract]
	public enum DisconnectOption
	{
		[EnumMember]
		Default,
		[EnumMember]
		PowerOffToShelf,
		[EnumMember]
		None,
		[EnumMember]
		Reset,
		[EnumMember]
		SilentReset,
		[EnumMember]
		HardReset,
		NoReset = 200,
		AutoReconnect = 8,
		Force = 9,
		IncomingDisconnect = 10,
		AirTransport = 6,
		OcclusionControl = 7,
		// Options the hardware-abstraction facade maps from Phoenix.
		Disconnect = 11, EnterListenMode = 12, CoreDump = 13, Restart = 14, RestartFactorySettingsRestore = 15, RestartSoftReset = 16,
		Stop = 17
	}

	/// <summary>
	/// Default and DiscoverableOnly equal DiscoverInstruments (0), and AllKnownDevices equals
	/// AlreadyBondedInstruments (1); the other members use 2 to 11.
	/// </summary>
	[DataContract]
	public enum InstrumentScanMode
	{
		[EnumMember]
		DiscoverInstruments = 0,
		[EnumMember]
		AlreadyBondedInstruments = 1,
		[EnumMember]
		ConnectedInstruments = 2,
		Undefined = 3,
		IndexedSearch = 4,
		HearingInstrument = 5,
		Default = DiscoverInstruments,
		Broadcaster = 9,
		AllKnownDevices = AlreadyBondedInstruments,
		DiscoverableOnly = DiscoverInstruments,
		Specific = 11,
		AU = 6,
		BLE = 7,
		HID = 8,
		ScanWithRetries = 10
	}
}
