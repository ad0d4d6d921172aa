using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix;
using System.Diagnostics.CodeAnalysis;
using Syrora.AudiologyService; // BinauralSettingsType (was: using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore)

// ReSharper disable once CheckNamespace
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
	[DataContract]
	public sealed class BatteryStatus
	{
		[DataMember]
		public int Level { get; set; }
		[DataMember]
		public int Lifespan { get; set; }
		[DataMember]
		public int LifespanThreshold { get; set; }
		[DataMember]
		public BatteryCondition Condition { get; set; }
		[DataMember]
		public bool? IsBatteryLevelTooLowForFitting { get; set; } = null;
		[DataMember]
		public bool IsCharging { get; set; }
		[DataMember]
		public bool IsFullyCharged { get; set; }
	}

	[DataContract]
	public class BinauralConflictDecision
	{
		/// <remarks>
		/// DataMember must be defined for *EVERY* subclass - contravariance not supported
		/// </remarks>
		[DataMember]
		public BinauralSettingsType Conflict { get; set; }

		[DataMember]
		public StrictSide? Side { get; set; }
	}

	/// <summary>
	/// ConnectionConflicts has no DataContract, so it is meant for in-process calls such as
	/// IConnectFlowDecisionMaker rather than the service contracts.
	/// </summary>
	public class ConnectionConflicts
	{
		public Sideable<ConnectInfo> ConnectInfo { get; set; }
	}

	[DataContract]
	public class ConflictDecision
	{
		/// <remarks>
		/// DataMember must be defined for *EVERY* subclass - contravariance not supported
		/// </remarks>
		[DataMember]
		public Sideable<SideDecision> SideDecisions { get; set; } = new Sideable<SideDecision>();

		/// <summary>
		/// TransferSettingsDecisionResult has no DataMember, so it is never serialized and only
		/// survives within one process.
		/// </summary>
		public object TransferSettingsDecisionResult { get; set; }
	}

	[DataContract]
	public class SideDecision
	{
		/// <remarks>
		/// DataMember must be defined for *EVERY* subclass - contravariance not supported
		/// </remarks>
		[DataMember]
		public SettingSelection Source { get; set; }

		[DataMember]
		public bool IsAborted { get; set; }
	}

	/// <summary>
	/// TrimmerConflictDecision extends BinauralConflictDecision, so a sender must list it as a
	/// known type for the serializer to pass it where the base type is expected.
	/// </summary>
	[DataContract]
	public class TrimmerConflictDecision : BinauralConflictDecision
	{
		/// <remarks>
		/// DataMember must be defined for *EVERY* subclass - contravariance not supported
		/// </remarks>
		[DataMember]
		public string[] TrimmerPaths { get; set; }
	}

	[DataContract]
	public class BleConnectivityDevice
	{
        [DataMember]
		public DeviceType DeviceType { get; set; }

		[DataMember]
		public string BluetoothAddress { get; set; }

		/// <summary>
		/// Holds a separate index for each side, since one device can appear at different positions
		/// on left and right.
		/// </summary>
		[DataMember]
		public Sideable<int> SidableIndex { get; set; }

		[DataMember]
		public StrictSide[] Sides { get; set; }
		[DataMember]
		public BinauralPairingState BinauralPairingState { get; set; } = BinauralPairingState.Normal;
	}

	[ServiceContract]
	public interface IConnectivityDeviceManager
	{
		/// <remarks>
		/// We cannot count with event handling on click on personalization menu button. Therefore we need to start BLE scan before Bluetooth personalization view display.
		/// </remarks>
		[OperationContract(IsOneWay = true)]
		void RequestListOfBleBondedDevices(string fittingSessionId);

		[OperationContract]
		[SkipQueue]
		BleConnectivityDevice[] GetBleBondedDevices(string fittingSessionId);

		[OperationContract(IsOneWay = true)]
		void DeleteBleDeviceBonding(string fittingSessionId, BleConnectivityDevice bleDevice);

		[OperationContract]
		[SkipQueue]
		Sideable<string> GetBleDeviceName(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
		void SetBleDeviceName(string fittingSessionId, string clientName, string bleDeviceSuffix);
	}

	[ServiceContract]
	public interface IBatteryManager
	{
		[OperationContract(IsOneWay = true)]
		void ConfirmBatteryReplacement(string fittingSessionId, StrictSide[] sides);
        [OperationContract(IsOneWay = true)]
		void RefreshBatteryState(string fittingSessionId);

		[OperationContract]
		[SkipQueue]
		Sideable<BatteryStatus> GetBatteryStatus(string fittingSessionId);
		
		[OperationContract]
		[SkipQueue]
		Sideable<bool> IsBatteryCharging(string fittingSessionId);
	}

	/// <summary>
	/// Fitting client designed to watch connection flow from mp process.
	/// </summary>
	public interface IConnectionFlowWatcher
	{
		Task NotifyConnectionFlowStarted(string fittingSessionId, Sideable<ConnectInfo> info);
		Task NotifyConnectionFlowEnded(string fittingSessionId);
	}

	[ServiceContract]
	public interface IConnectManagerBase<T1, TRet> : IRemappableService
	{
		/// <summary>
		/// All connect and disconnect operations are one-way; results arrive later through
		/// connection info and callbacks, never as a reply.
		/// </summary>
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet Connect(T1 fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying);
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet Connect(T1 fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying, StrictSide sideToConnect);
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet ConnectToDetectedInstruments(T1 fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying);
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet ConnectToSelectedInstruments(T1 fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying);
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet Disconnect(T1 fittingSessionId, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false);
		/// <remarks>
		/// Remote instrument's side is determined on <see cref="T:remote">proxy</see> side and provided in parameter.
		/// Otherwise, LMP5x contained in neck produces two Disconnect messages (left, right) in 5 ms, which are incorrectly processed at remote site and the instrument is wrongly plugged fitted.
		/// </remarks>
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet Disconnect(T1 fittingSessionId, StrictSide[] sides, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false);
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet DisconnectWithRevert(T1 fittingSessionId);
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet DisconnectMedium(T1 fittingSessionId);
		/// <summary>
		/// Retry and CanRetry take a plain string session id, unlike the generic T1 parameter of
		/// Connect and Disconnect.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Retry(string fittingSessionId);
		[OperationContract]
		[SkipQueue]
		bool CanRetry(string fittingSessionId);
		[OperationContract]
		[SkipQueue]
		Sideable<ConnectInfo> GetConnectInfo(string fittingSessionId);
		[OperationContract(IsOneWay = true)]
		void ClearAutoConnectRecommended(string fittingSessionId);
		[OperationContract]
		[SkipQueue]
		bool IsDataLeakage(string fittingSessionId, bool isDemoFlex, string newSerialNumber);
	}

    [DataContract]
	public enum DeviceType
	{
		Unknown,
		HearingInstrument,
		RemoteControl,
		TvBox,
		Microphone,
		Audioclip,
		FittingDongle,
		IDevice,
		/// <summary>
		/// Values from ASHA onward are pinned explicitly; 8 is not assigned, so no new member
		/// should reuse it without checking stored or transmitted values.
		/// </summary>
		ASHA = 9,
		Eble = 10,
		EbleDongle = 11,
		// the names 202's DeviceType (the fuller copy) holds carry its numbers (the HAL's: 12 and 13 are the EPOS and night-out dongles)
		EbleDongleEpos = 12,
		EbleDongleNightOut = 13,
		HearingAid = HearingInstrument,
		CrosReceiver = 43,
		CrosTransmitter = 44,
		LocalCrosMaster = 45,
		DEVICE_IRONWOOD = 46,
		// The BLE devices 174's usage logging reports as paired (202 holds neither; numbers of their own past the HAL's)
		Hatch = 47,
		HIMateCourier = 48,
		// 179 RemoteControlAccessoriesViewModel / TVAccessoriesViewModel name their supported (bonded) devices so
		Remote = RemoteControl,
		TVBox = TvBox,
		// 179's accessories overview rows (phone, docked phone, phone micro loop, control device, audio clip microphone): own values, no HAL number is known for them
		Phone = 100,
		DockedPhone = 101,
		PhoneMicroLoop = 102,
		ControlDevice = 103,
		AudioClipMic = 104
	}

	[DataContract]
	public enum BatteryCondition
	{
		Good,
		Bad,
		Replace = 2,
		// 174's battery views read the battery test's result as pass/fail
		Pass = Good, Fail = Bad
	}

	[DataContract]
	[DataDictionary.DataDictionary(Service = DataDictionaryServices.Godzilla, DataSensitivity = Sensitivity.NotConfidential, Type = DataDictionaryTypes.Data)]
	public class ConnectInfo
	{
		[DataMember, DataDictionary.DataDictionary(ValidFrom = "20.2")]
		public InstrumentConnectionStatus ConnectionStatus { get; set; }
		[DataMember, DataDictionary.DataDictionary(ValidFrom = "20.2")]
		public InstrumentPersistenceStatus PersistenceStatus { get; set;}
		[DataMember, DataDictionary.DataDictionary(ValidFrom = "20.2")]
		public ConnectConflictType[] Conflicts { get; set; }
		[DataMember, DataDictionary.DataDictionary(ValidFrom = "20.2")]
		public CommunicationErrorInfo ErrorInfo { get; set; }
		[DataMember, DataDictionary.DataDictionary(ValidFrom = "20.2")]
		public string CommunicationChannel { get; set; }
		[DataMember, DataDictionary.DataDictionary(ValidFrom = "20.2")]
		public InstrumentFlushStatus FlushStatus { get; set; }
	}
	
#if DUPLICATE_OF_202 // built once: 202's InstrumentConnectionStatus has these values and more
	[DataContract]
	public enum InstrumentConnectionStatus
	{
		Disconnected,
		Connected,
		Connecting,
		ConnectionLost
	}
#endif
	
#if DUPLICATE_OF_202 // built once: Galmeria.Phoenix.BusinessLogic.ConnectConflictType (202) has the same values, numbered
	[DataContract]
	public enum ConnectConflictType
	{
		WrongInstrumentType,
		FactorySettings,
		WrongSide,
		DifferentSettings,
		PinCodeRequired,
		DifferentAcoustics,
		DifferentRemovableSpeaker,
		IncompleteFitting,
		DifferentSerialNumber,
		InTechnicalState,
		OutdatedFittingSoftware,
		InstrumentsIncompatible,
		OutdatedFittingSoftwareSettingsVersion,
		InstrumentUnsupportedInRemoteAssistance,
		OtherSideMissing,
		DifferentReleasePackageVersion,
		FirmwareUpdateProcessNotCompleted,
		InstrumentFittingLevelMisalignment,
		SessionFittingLevelMisalignment,
		SmartSpeakerModuleSideMismatch,
		MissingSmartSpeaker,
		FaultySmartSpeaker,
		InstrumentPortDifferentThanSmartSpeakerSide,
		NonMatchingInstrument
	}
#endif
	
	[DataContract]
	public enum BinauralPairingState
	{
		Normal,
		DeviceOnlyPairedInOneSide,
		Alone = 2,
		Paired = 3
	}
	
	[DataContract]
	public enum InstrumentFlushStatus
	{
		[EnumMember]
		InSync,
		[EnumMember]
		RequiresFlush,
		[EnumMember]
		FlushInProgress,
		[EnumMember]
		FlushInProgressAnotherPending,
		// The connect status (211) converts the medium connection's flush states (202) by these names, value for value.
		FlushingInProgress = FlushInProgress,
		[EnumMember] FlushingDone = 200,
		[EnumMember] FlushingNotStarted = 201,
		[EnumMember]
		NotConnected = 4,
		NotStarted = FlushingNotStarted,
		Flushing = FlushingInProgress,
		InProgress = FlushInProgress,
		[EnumMember] Pending = 202,
		Stopped = 7,
		RequestedAbortion = 8
	}

	[DataContract]
	[DataDictionaryTable(Type = DataDictionaryTypes.Service, Service = DataDictionaryServices.Godzilla)]
	public enum CommunicationErrorCode
	{
		[DataMember, EnumValue(Value = 0)]
		Unknown,
		[DataMember, EnumValue(Value = 1)]
		InstrumentIsNotAvailable,
		[DataMember, EnumValue(Value = 2)]
		WrongInstrument,
		[DataMember, EnumValue(Value = 3)]
		InstrumentLowBattery,
		[DataMember, EnumValue(Value = 4)]
		NoahLinkLowBattery,
		[DataMember, EnumValue(Value = 5)]
		NoahLinkSwitchedOff,
		[DataMember, EnumValue(Value = 6)]
		CommunicationMediumIsNotAvailable,
		[DataMember, EnumValue(Value = 7)]
		InstrumentFaulty,
		[DataMember, EnumValue(Value = 8)]
		InstrumentSessionIsNotAvailable,
		[DataMember, EnumValue(Value = 9)]
		UnableToAccessMedium,
		[DataMember, EnumValue(Value = 10)]
		FailedToBondWithInstrument,
		[DataMember, EnumValue(Value = 11)]
		ChecksumError,
		[DataMember, EnumValue(Value = 12)]
		MissingReleasePackage,
		[DataMember, EnumValue(Value = 13)]
		ReceiverIsNotAvailable,
		[DataMember, EnumValue(Value = 14)]
		MediumConnectionKey,
		[DataMember, EnumValue(Value = 15)]
		MediumConnectionTimeout,
		[DataMember, EnumValue(Value = 16)]
		MediumConnectionCancelled,
		[DataMember, EnumValue(Value = 17)]
		RemoteMediumDisconnected,
        [DataMember, EnumValue(Value = 18)]
        RemoteMediumBluetoothOff,
        [DataMember, EnumValue(Value = 19)]
        CorruptedInstrumentData,
		Ok = 20,
		BatteryFailure = 21,
		CommunicationFailure = 22,
		CommunicationTerminated = 23,
		ConnectError = 24,
		CouldNotDetectDevice = 25,
		DetectError = 26,
		InstrumentError = 27,
		InstrumentSwapped = 28,
		InternalError = 29,
		MediumConnectionKeyError = 30,
		MediumError = 31,
		MpMustBeRestartedCannotContactServer = 32,
		UnknownCannotContactServer = 33,
		WirelessBondError = 34,
		// The medium error 174's connection advice names (ConnectInfoExtensions.HasMediumConnectionError)
		WrongCable = 35,
		// The instrument's AGC error 179's CommunicationErrorData drops while the other side is still connected
		AGCDetected = 36,
		// 179's ConnectionModule: a hardware conflict it does not report (ignored), and the smart speaker module
		// disconnected from the instrument (the error it raises itself)
		HardwareConflictDetected = 37,
		SmartSpeakerInstrumentModuleDisconnected = 38,
		// 179's CommunicationErrorSupport: the communication was lost and a retry was asked for (the one code whose retry may
		// go through a full detection)
		CommunicationLostRetryRequested = 39,
		// The names 179's CommunicationErrorViewModel reads for the codes above (its resource keys name them: InstrumentLowBattery,
		// MissingReleasePackage, MediumConnectionTimeout; the remote medium's disconnection / Bluetooth off; corrupted instrument data)
		UnknownError = Unknown,
		LowBattery = InstrumentLowBattery,
		ReleasePackagePairingError = MissingReleasePackage,
		ConnectionTimeout = MediumConnectionTimeout,
		RemoteConnectionLost = RemoteMediumDisconnected,
		RemoteBluetoothOff = RemoteMediumBluetoothOff,
		CorruptedInstrument = CorruptedInstrumentData,
		// Codes of their own: the connection to the instrument was lost (CommunicationErrorViewModel), and the remote programmer
		// errors 179's CommunicationErrorModule orders (target not found; programmer not on the internet at the site / from the remote side)
		ConnectionLost = 40,
		CannotFindOutRemoteTarget = 41,
		ProgrammerNotAvailableOnInternetAtSite = 42,
		ProgrammerNotAvailableOnInternetFromRemote = 43
    }

#if DUPLICATE_OF_202 // built once: 202's InstrumentPersistenceStatus has these values and more
	[DataContract]
	public enum InstrumentPersistenceStatus
	{
		/// <summary>
		/// Unknown is the zero value and so the default for an unset status.
		/// </summary>
		[EnumMember, EnumValue(Value = 0)]
		Unknown,
		[EnumMember, EnumValue(Value = 1)]
		OutOfSync,
		[EnumMember, EnumValue(Value = 2)]
		InSync,
		[EnumMember, EnumValue(Value = 3)]
		WritingSettings
	}
#endif

	[DataContract]
	public class DetectInformation
	{
		public DetectInformation()
		{
			ConflictDetails = new DevelopmentModelConflictDetails
			{
				IsDevelopmentModel = false,
				ConflictType = DevelopmentModelConflictType.None
			};
			// Sideable members are created up front so callers can read either side without a null
			// check on the container.
			ReplacementCandidate = new Sideable<bool>();
			SessionRemovableSpeakerLevel = new Sideable<string>();
		}

		/// <summary>
		/// Hearing instrument configuration type as it is known by hearing instrument.
		/// <remarks>
		/// Value is read from instrument.
		/// </remarks>
		/// </summary>
		[DataMember(Order = 10)]
		public HipcConfiguration InstrumentKey { get; set; }

		[DataMember(Order = 20)]
		public StrictSide? ProposedSide { get; set; }

		/// <summary>
		/// PhysicalSide has no Order, so the serializer writes it before all ordered members;
		/// adding an Order later changes the wire layout.
		/// </summary>
		[DataMember]
		public StrictSide? PhysicalSide { get; set; }

		[DataMember(Order = 30)]
		public StrictSide? FittedSide { get; set; }

		[DataMember(Order = 40)]
		public bool CanSwapInstrumentSide { get; set; } = false;

		[DataMember(Order = 50)]
		public string CommunicationChannel { get; set; }

		[DataMember(Order = 60)]
		public string SerialNumber { get; set; }

		[DataMember(Order = 70)]
		public string PinCode { get; set; }

		[DataMember(Order = 80)]
		public bool IsLegacyInstrument { get; set; }

		[DataMember(Order = 90)]
		public Version FirmwareVersion { get; set; }

		[DataMember(Order = 100)]
		public string SoftwareRevision { get; set; }

		[DataMember(Order = 110)]
		public bool IsPartialPhoenixInstrument { get; set; }
		
		[DataMember(Order = 120)]
		public bool ProductModelSupportedByPlatformConfiguration { get; set; }
		
		[DataMember(Order = 130)]
		public bool InstrumentSupportedByPlatformConfiguration { get; set; }
		/// <summary>
		/// AcousticsSupportedByPlatformConfiguration also has no Order and is written ahead of the
		/// ordered members.
		/// </summary>
		[DataMember]
		public bool AcousticsSupportedByPlatformConfiguration { get; set; }

		[DataMember(Order = 140)]
		public DevelopmentModelConflictDetails ConflictDetails { get; set; }
		
		[DataMember(Order = 150)]
		public bool InstrumentSupportedInRemoteAssistance { get; set; }

		[DataMember(Order = 160)]
		public Version PrimaryAppVersion { get; set; }

		[DataMember(Order = 170)]
		public Version MaintenanceAppVersion { get; set; }
		
		[DataMember(Order = 180)]
		public bool SupportsWirelessUpgrade { get; set; }

		[DataMember(Order = 190)]
		public bool IsInstrumentInFirmwareUpdateProcess { get; set; }

		/// <summary>
		/// Orders 200 to 220 are unused; new members can take free Order values, but existing
		/// values should stay fixed to keep the wire order stable.
		/// </summary>
		[DataMember(Order = 230)]
		public bool IsBatteryLevelTooLowForFitting { get; set; } = false;

		[DataMember(Order = 240)]
		public int BrandedProductModelVersion { get; set; }
		
		[DataMember(Order = 250)]
		public Sideable<bool> ReplacementCandidate { get; set; }
		
		[DataMember(Order = 260)]
		public Sideable<string> SessionRemovableSpeakerLevel { get; set; }

		[DataMember(Order = 270)]
		public uint BatteryLevel { get; set; }

		[DataMember(Order = 280)]
		public bool IsBatteryLevelSupportedDuringDetection { get; set; }

		[DataMember(Order = 290)]
		public string GapDeviceName { get; set; }

		[DataMember(Order = 300)]
		public bool IsFactoryNew { get; set; }

		[DataMember(Order = 310)]
		public bool IsDemoFlexInstrument { get; set; }
		
		/// <summary>
		/// DemoFlexPossibleInternalModels may be null when the instrument is not a DemoFlex
		/// instrument; readers should check before iterating.
		/// </summary>
		[DataMember(Order = 311)]
		public uint[] DemoFlexPossibleInternalModels { get; set; }
		
		/// <summary>
		/// Null DemoFlexCounter means no counter was read, which differs from a count of zero.
		/// </summary>
		[DataMember(Order = 312)]
		public uint? DemoFlexCounter { get; set; }

		[DataMember(Order = 320)]
		public bool InstrumentSupportedByCurrentFSVersion { get; set; }

		[DataMember(Order = 330)]
		public SmartSpeakerModuleData SmartSpeakerModuleData { get; set; }

		[DataMember(Order = 340)]
		public bool CanSwapReceiverSide { get; set; } = false;

		[DataMember(Order = 350)]
		public string InstrumentGeneration { get; set; }

		[DataMember(Order = 360)]
		public string BrandedStyleName { get; set; }
		
        /// <summary>
        /// Null IsBatteryCharging means charging state is unknown, for example when the instrument
        /// does not report it.
        /// </summary>
        [DataMember(Order = 370)]
        public bool? IsBatteryCharging { get; set; }
	}

	[DataContract]
	public class MediumDetectionErrorInfo
	{
		[DataMember]
		public MediumDetectionErrorCode ErrorCode { get; set; }
		[DataMember]
		public string ErrorMessage { get; set; }
	}

	[DataContract]
	public enum MediumDetectionErrorCode
	{
		/// <summary>
		/// Undefined is explicitly zero so a default-constructed error info reads as no error.
		/// </summary>
		[EnumValue(Value = 0)]
		Undefined = 0,
		[EnumValue(Value = 1)]
		MediumOutdated,
		[EnumValue(Value = 2)]
		GenericError,
		[EnumValue(Value = 3)]
		UnableToAccessMedium,
		[EnumValue(Value = 4)]
		FailedToBondWithInstrument,
		MediumUndefinedError = Undefined,
		MediumOutdatedDriver = MediumOutdated,
		MediumDetectionError = GenericError,
		MediumNotAccessible = UnableToAccessMedium,
		AlretraMediumBondingError = FailedToBondWithInstrument
	}

	[DataContract]
	public enum SettingSelection
	{
		/// <summary>
		/// Default is the zero value, so an unset SideDecision.Source means no selection was made.
		/// </summary>
		Default, // Undefined selection
		UseInstrumentSetting,
		UseSessionSettings,
		StartNewFitting,
		TransferSettings,
		Undefined = Default,
		Instrument = UseInstrumentSetting,
		Session = UseSessionSettings,
		None = 5,
		AllSessions = 6,
		// 211's settings handlers read the transfer settings, the session's settings and a new fitting under these names
		PresetSessionSettings = TransferSettings,
		SelectSessionSettings = UseSessionSettings,
		UseSelectedInstrument = StartNewFitting,
		// The connect-to-selected flow's decision maker (174): write the session's settings over the instrument's.
		OverWrite = UseSessionSettings,
		// 174's UseSessionSettingsConflictHandler resolves the different-settings conflict with the session's settings under this name
		FromDefaultSession = UseSessionSettings,
		// 179's SelectSettingsStepViewModel starts each side with an Unknown selection (no selection made yet: Default)
		Unknown = Default,
		// 179's SelectSettingsStepViewModel: the last session's settings (its "Session" choice) and a new fitting; 179's
		// DetectConnectOneWindowViewModel logs every side's choice but Other (a choice of its own)
		LastSession = UseSessionSettings,
		NewFitting = StartNewFitting,
		Other = 10,
		// 179's ConnectionConflictManager: the session's settings (as Session) and the factory settings a new client falls back to
		// (as None: the session's settings kept without overwriting the instrument's, as 174's connect-to-selected flow answers
		// a factory-new instrument outside fine tuning)
		SessionSettings = UseSessionSettings,
		FactorySettings = None
	}

	[DataContract]
	public class DetectSessionInfo
	{
		[DataMember]
		public string DetectSessionId { get; set; }
	}

	[ServiceContract]
	public interface IDetectManagerBase<TParam, TRet> : IRemappableService
	{
		/// <summary>
		/// unlockNoahEvents defaults to false, so callers that omit it keep Noah events locked
		/// during detection.
		/// </summary>
		[OperationContract(IsOneWay = true, AsyncPattern = true)]
		TRet StartDetection(TParam fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying, bool unlockNoahEvents = false);
		[OperationContract]
		[SkipQueue]
		bool StopDetection(string fittingSessionId);
		[OperationContract(IsOneWay = true)]
		void PlaySpottingBeeps(string fittingSessionId, string communicationChannel, int volume);
		[OperationContract(IsOneWay = true)] 
		void SetCommunicationChannel(string fittingSessionId, Sideable<string> communicationChannel);
		[OperationContract(IsOneWay = true)] 
		void ClearDetection(string fittingSessionId);
	}

	
	[ServiceContract]
	public interface ICommunicationMediumDetectionManager
	{
		/// <param name="mediumDetectionSessionId">Identifier for executed Medium Detection process</param>
		/// <param name="fittingSessionId">Optional identifier of asociated Fitting session</param>
		[OperationContract(IsOneWay = true)]
		void Detect(string mediumDetectionSessionId, string fittingSessionId);

		[OperationContract(IsOneWay = true)]
		void Abort(string mediumDetectionSessionId);

		/// <summary>
		/// Should triggers retrieving information about available mediums.
		/// Callbacks are invoked asynchronously.
		/// </summary>
		/// <param name="checkUpgrade">indicates whether or not to check for Firmware OTA update while retrieving medium information.</param>
		[OperationContract(IsOneWay = true)]
		void RequestAvailableMediums(string fittingSessionId, bool checkUpgrade);

		/// <summary>
		/// Should triggers upgrade of Firmware on provided medium if needed
		/// Callbacks are invoked asynchronously.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpgradeFirmware(string fittingSessionId, ProgrammingMediumDevice programmingMediumDevice);

		[OperationContract(IsOneWay = true)]
		void StartMonitoringAvailableMediums(string fittingSessionId);

		[OperationContract(IsOneWay = true)]
		void StopMonitoringAvailableMediums(string fittingSessionId);
	}
}

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManagerInterface.Features.Connect
{
	public static class DemoFlexConstants
	{
		/// <summary>
		/// How long iterate as DemoFlex when we observe continues 402 flips
		/// </summary>
		public const int MaxDemoCyclesCount = 50;
	}
}
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
	[ServiceContract]
	public interface ITelririaProgrammerManager
	{
		[OperationContract]
		[SkipQueue]
		string GetPeerId();
		
		[OperationContract]
		[SkipQueue]
		string GetFormattedPeerId();

		[OperationContract]
		[SkipQueue]
		bool IsRemote();

		[OperationContract]
		[SkipQueue]
		string GetTransportLayerType();

		/// <summary>
		/// Records the programmer's properties for the connection of the given session.
		/// </summary>
		void UpdateTelririaProgrammerPropsConnectionLog(Galmeria.Phoenix.BusinessLogic.SessionData sessionData);
	}
	
	public interface IKnowCorrelationId
	{
		Guid? GetCorrelationId(string fittingSessionId);
		/// <summary>
		/// newIdGenerated tells whether newCorrelationId was just created rather than reused; the
		/// per-side ids are stored alongside it.
		/// </summary>
		void SetCorrelationId(string fittingSessionId, bool newIdGenerated, Guid newCorrelationId, string leftHiCorrelationId, string rightHiCorrelationId);
	}
	public interface IConnectFlowDecisionMaker
	{
		/// <summary>
		/// Returns one decision per conflict passed in, each optionally tied to a side.
		/// </summary>
		Task<BinauralConflictDecision[]> GetBinauralConflictsDecisions(string fittingSessionId, BinauralSettingsType[] conflicts);
		Task<ConflictDecision> GetConflictDecision(string fittingSessionId, ConnectionConflicts conflicts);
	}
}
