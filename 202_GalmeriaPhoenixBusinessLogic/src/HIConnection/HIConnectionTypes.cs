using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    /// <summary>
    /// Represents the available connection options.
    /// </summary>
    [DataContract]
    public enum ConnectionOption
    {
        /// <summary>
        /// Needed for programming instruments, where no off-zone access is allowed.
        /// </summary>
        [EnumMember]
        Exclusive,

        /// <summary>
        /// Normal connection operating mode allowing for off-zone communication.
        /// </summary>
        [EnumMember]
        Interactive,
        None,
        DisableCustomDspVerification = 3,
        Normal = Interactive,
        ResetToFactorySettings = 4
    }

    /// <summary>
    /// Represents the instrument connection states.
    /// </summary>
    [DataContract]
    public enum ConnectionState
    {
        /// <summary>
        /// The <see cref="IMediumObserver"/> is allocated but not opened. No communication has been established.
        /// </summary>
        [EnumMember] Initialized = 0,

        /// <summary>
        /// The <see cref="IMediumObserver"/> is opened and has a valid physical connection to an instrument.
        /// </summary>
        [EnumMember] Connected = 1,

        /// <summary>
        /// The <see cref="IMediumObserver"/> is opened but has no valid physical connection to an instrument.
        /// </summary>
        [EnumMember] Disconnected = 2,

        /// <summary>
        /// The <see cref="IMediumObserver"/> is closed. No communications are possible.
        /// </summary>
        [EnumMember] Closed = 3,

        /// <summary>
        /// <see cref="IMediumObserver"/> instance is invalid and no communications are possible.
        /// </summary>
        [EnumMember]
        Error = 4,

        /// <summary>
        /// The physical connection to a device is being closed.
        /// </summary>
        [EnumMember] Disconnecting = 5,

        /// <summary>
        /// The <see cref="IMediumObserver"/> object is being closed.
        /// </summary>
        [EnumMember] Closing = 6,

        /// <summary>
        /// Obsolete. Processing will most likely change during mediumdetection rework.
        /// </summary>
        [EnumMember] Open = 7,

        /// <summary>
        /// The medium is initialized without a connection established.
        /// </summary>
        [EnumMember] InitializedWTaget = 8,

        /// <summary>
        /// <para>Instrument is in device update mode. It could be restarting after fw upgrade. New spoken notification package 
        /// should be written when ready. Possible other target actions could follow depending on platform.
        /// It is expected that when resetting the instrument exits device update mode with new fw running.</para>
        /// <para>This is done automatically during corresponding Phoenix update steps (MUTP 5040).</para>
        /// </summary>
        [EnumMember]
        DeviceUpdate,
        Aborted,
        // States the hardware-abstraction facade maps from the HAL.
        OK = 11, InstrumentCommunicationFailure = 12, NotListeningForInstrument = 13, InstrumentNotPresent = 14, OnlyPartialInstrumentPresent = 15,
        IncompatibleInstrument = 16, ConnectionFailed = 17, NotConnected = 18, CommunicationFaulted = 19, CommunicationModuleFaulted = 20, Hello = 21,

    }

    /// <summary>
    /// Represents the available disconnect options, for ending the iSession with
    /// the instrument.
    /// </summary>
    [DataContract]
    public enum DisconnectOption
    {
        /// <summary>
        /// Default behavior indicating that iSession.End() without specifying the power down
        /// method (that is, using a parameterless iSession.End()) will perform the PowerOff.
        /// However when specifying the power down method and passing it to iSession.End(), it will
        /// override the default.
        /// </summary>
        [EnumMember]
        Default,

        /// <summary>
        /// Calls 1040 Power Off during iSession.End()
        /// </summary>
        [EnumMember]
        PowerOffToShelf,

        /// <summary>
        /// Calls the disconnect without powering off
        /// </summary>
        [EnumMember]
        None,

        /// <summary>
        /// Calls the IModel remote control reset during iSession.End()
        /// </summary>
        [EnumMember]
        Reset,

        /// <summary>
        /// Calls the Silent Reset during iSession.End()
        /// This reset will not display any pop up on the remote control (PC only).
        /// </summary>
        [EnumMember]
        SilentReset,

        /// <summary>
        /// Performs a hardware reset/reboot of the instrument during the disconnection process (PC only)
        /// </summary>
        [EnumMember]
        HardReset,
        [EnumMember]
        Soft,
        BatteryProtection,
        KillCommunication,
        RebootDetected = 9,
        // Options the hardware-abstraction facade maps to the HAL.
        Disconnect = 10, EnterListenMode = 11, CoreDump = 12, Restart = 13, RestartFactorySettingsRestore = 14, RestartSoftReset = 15
    }

    /// <summary>
    /// Used in IISession instrument scan operations. OBSOLETE
    /// </summary>
    [DataContract]
    public enum InstrumentScanMode
    {
        /// <summary>
        /// Searching for any MADO-based instruments (default)
        /// </summary>
        [EnumMember]
        DiscoverInstruments,

        /// <summary>
        /// Searching for already paired MADO-based instruments (PC only)
        /// </summary>
        [EnumMember]
        AlreadyBondedInstruments,

        /// <summary>
        /// Searching for already connected MADO-based instruments (PC only)
        /// </summary>
        [EnumMember]
        ConnectedInstruments,
        FullScan,
        RescanChangesOnly = 4,
        UpgradeRestore = 5,
        AU = 6,
        BLE = 7,
        HID = 8,
        Connect = 9,
        Pair = 10,
        FastMode = 11,
        StandardMode = 12,
        RemoteAssistance = 13,
        UpdateCalibration = 14
    }

    /// <summary>
    /// Represents the available instrument detection states.
    /// </summary>
    [DataContract]
    public enum DetectionState
    {
        /// <summary>
        /// Indicates that the instrument detection is started.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// Indicates that the instrument detection is complete and the DetectedDevicesList is ready.
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// Indicates that the instrument detection was aborted.
        /// </summary>
        [EnumMember]
        Aborted,
        NoInstrumentFound,
        LastInstrumentDetected,
        // Detection loop states the hardware-abstraction facade maps from the HAL.
        NoDetectionLoopRunning = 5, DetectionLoopRunning = 6, DetectionLoopPaused = 7,
        // The names the detect manager (211) reads the started and completed states by.
        DetectionComplete = Completed,
        Ongoing = Started
    }

    /// <summary>
    /// Represents the available communication states.
    /// </summary>
    [DataContract, Flags]
    public enum CommunicationStates : long
    {
        /// <summary>
        /// <para>No target access has been performed since selecting the current instrument.</para>
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// <para>In this state:
        /// ADC is ready to perform an <see cref="IDevice.ReadService"/> or a
        /// <see cref="UIParameterTemplate.UpdateTargetWithUI"/></para>
        /// <para>Note: This state is ambiguous and denotes that the session is either
        /// ready or busy in case ADC is ready to perform another data action.</para>
        /// </summary>
        [EnumMember]
        Ready = 1,

        /// <summary>
        /// <para>In this state:
        /// PF may be performing an <see cref="IDevice.ReadService"/> or an
        /// <see cref="UIParameterTemplate.UpdateTargetWithUI"/> in batch or interactive mode,
        /// ADC is busy with a foreground data synchronization.</para>
        /// <para>Note: This state is ambiguous and denotes that the session is either
        /// ready or busy in case ADC is ready to perform another data action.</para>
        /// </summary>
        [EnumMember]
        Busy = 2,

        /// <summary>
        /// The instrument is in Service Mode.
        /// This communication is ongoing.
        /// </summary>
        [EnumMember]
        AudibleSettingsUpdateStarted = 4,

        /// <summary>
        /// The instrument is not in Service Mode anymore.
        /// This communication has completed (no background service needed).
        /// </summary>
        [EnumMember]
        AudibleSettingsUpdateCompleted = 8,

        /// <summary>
        /// A background operation is pending to complete the instrument programming.
        /// </summary>
        [EnumMember]
        BackgroundOperationPending = 16,

        /// <summary>
        /// A background operation has started.
        /// </summary>
        [EnumMember]
        BackgroundOperationStarted = 32,

        /// <summary>
        /// A background operation has been stopped. (eg. battery low, ...)
        /// </summary>
        [EnumMember]
        BackgroundOperationStopped = 64,

        /// <summary>
        /// A background operation has been performed with success.
        /// </summary>
        [EnumMember]
        BackgroundOperationCompleted = 128,

        /// <summary>
        /// A flush operation is pending to complete the instrument configuration.
        /// </summary>
        [EnumMember]
        FlushPending = 256,

        /// <summary>
        /// The flush process has started.
        /// </summary>
        [EnumMember]
        FlushStarted = 512,

        /// <summary>
        /// The flush process has finished.
        /// </summary>
        [EnumMember]
        FlushCompleted = 1024,

        /// <summary>
        /// Flush has failed.
        /// </summary>
        [EnumMember]
        FlushFailed = 2048,

        /// <summary>
        /// The Hearing Instruments can't take the settings, so no
        /// background operation is needed.
        /// </summary>
        [EnumMember]
        BackgroundOperationNotNecessary = 4096,
        CheckingSettings = 8192,
        UploadingSettings = 16384,
        DownloadingSettings = 32768,
        MeasurementActive = 65536,
        WaitingForBackgroundOperation = 131072,
        BackgroundOperationActive = 262144,
        // States the hardware-abstraction facade maps from the HAL.
        NotReady = 1L << 19, Closed = 1L << 20, Closing = 1L << 21, Faulted = 1L << 22, Opened = 1L << 23, Opening = 1L << 24,
        FaultedModulesSkipped = 1L << 25, Faulting = 1L << 26, SimulationReady = 1L << 27, OtaStarted = 1L << 28, OtaFailed = 1L << 29,
        OtaFinished = 1L << 30, ReadyForSessionStart = 1L << 31, ApplicationIdle = 1L << 32,
        // Flag names 211 uses.
        BackgroundOperationsCompleted = 1L << 33, Flush1 = 1L << 34, Flush17 = 1L << 35, Flushed = 1L << 36, FlushedConfirmed = 1L << 37, FlushedThenParametersChangedThenFlushedAgain = 1L << 38, FlushingToDevice = 1L << 39, IsPaired = 1L << 40, LeakageLinkFaulty = 1L << 41, LinkStatus = 1L << 42, Linked = 1L << 43, NecLinkFaulty = 1L << 44, NotLinked = 1L << 45, PairFlush = 1L << 46, PairFlush17 = 1L << 47, PairStatus = 1L << 48, Unpaired = 1L << 49,
    }
}
