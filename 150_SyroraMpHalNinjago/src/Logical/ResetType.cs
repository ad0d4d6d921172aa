using System;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// The different reset types supported by the instrument (see SSM).
    /// </summary>
    [Flags]
    public enum SoftResetOptions
    {
        /// <summary>
        /// No soft reset options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Skips the startup jingle.
        /// </summary>
        SkipStartJingle = 1,

        /// <summary>
        /// Soft-resets the fw, i.e. the hardware units, the accelerator engines and the hardware blocks are also reset.
        /// Note! Never use it for fw handling, except it from the fw application state handling that is when under a reset the application reports SSM state based on next reset type
        /// </summary>
        HardReset = 4              // Execute a soft-reset but with all HW units being reset.
    }

    /// <summary>
    /// Selects which parts VerifyInstrumentReadyAsync checks. The values are bit flags and may be
    /// combined.
    /// </summary>
    [Flags]
    public enum VerifyInstrumentOptions
    {
        FirmwareReady = 0x01,
        ApplicationReady = 0x02,
        BatteryLevel = 0x04,
        /// <summary>
        /// Names the chip service uses: verify the application, waiting for it up to a timeout.
        /// </summary>
        HiAppVerify = ApplicationReady,
        Timeout = 0x08,
        /// <summary>
        /// All is 0x07, the three checks together.
        /// </summary>
        All = FirmwareReady | ApplicationReady | BatteryLevel,
        HI_ID = 16,
        Disabled = 32,
        OnlyCheckApplicationId = 64,
        StartupOk = 128,
        VirusScanOk = 256,
        InstrumentType = 512,
        DfiAllowed = 1024,
        StatusAttachmentProgress = 2048,
        ChipVersion = 4096,
    }

    /// <summary>
    /// The different flags the instrument can report an application can be.
    /// </summary>
    [Flags]
    public enum VerifyInstrumentResults
    {
        None = 0,
        InstrumentConnected = 0x01,
        Known = 0x02,
        FirmwareReady = 0x04,
        ApplicationReady = 0x08,
        BatteryLevelOk = 0x10,
        /// <summary>
        /// Ready is 0x1F, meaning every flag is set. Test it with an equality check, not HasFlag on
        /// a single bit.
        /// </summary>
        Ready = InstrumentConnected | Known | FirmwareReady | ApplicationReady | BatteryLevelOk,
        StartupOk = 32,
        NoVirusDetected = 64,
    }

    /// <summary>
    /// The different programming protocol versions available.
    /// </summary>
    public enum ProgrammingProtocolVersions
    {
        /// <summary>
        /// Unknown is 0 and serves as the default value.
        /// </summary>
        Unknown,
        Aurora,
        Utl,
        Ninjago1 = 3,
    }

    /// <summary>
    /// The different flags the instrument can changing the current program.
    /// </summary>
    [Flags]
    public enum ProgramChangeOptions
    {
        None = 0,
        /// <summary>
        /// Each option is a separate bit, so they combine. For example, 0b_0101 skips both the
        /// beeps and the unmute.
        /// </summary>
        SkipPlayBeeps = 0b_0001,
        SkipProgramLedBlink = 0b_0010,
        SkipUnmuteAfterChange = 0b_0100,
        SkipPlayingBeeps = 8,
    }

    /// <summary>
    /// The values are implicit and ordered from 0. ResetInstrumentAsync defaults to SoftReset,
    /// which is 0.
    /// </summary>
    public enum ResetType
    {
        SoftReset,
        SoftResetSkipJingle,
        SoftResetHard,
        BootFromRam,
        BootFromNvram,
        BootIntoProgrammingMode,
        Backdoor,

        // Reset causes the instrument reports (power-on, supply and start-up resets).
        FullBuck,
        Buck,
        Connect,
        Boost,
        Pore,
        Startup,
        Run,
        Power = 14,
        UidCode = 15,
        Muted = 16,
        None = 17,
        ResetPeripherals = 18,
        BootOnError = 19,
        Clean = 20,
        CleanWithoutReinitializeRadio = 21,
    }
}
