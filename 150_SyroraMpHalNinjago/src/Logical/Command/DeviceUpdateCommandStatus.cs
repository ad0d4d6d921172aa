using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.Ninjago.Logical.Command
{
    /// <summary>
    /// Device update command statuses
    /// </summary>
    /// <remarks>Element names are derived from NCCD and from status port</remarks>
    [SuppressMessage("Naming", "CA1707:Identifiers should not contain underscores", Justification = "Reviewed.")]
    internal enum DeviceUpdateCommandStatus
    {
        /// <summary>
        /// 0xC2 means AppNotConfirmed here but DduNoDduSession in DeviceDataUpdateCommandStatus. No
        /// session here is 0xC0.
        /// </summary>
        Ok = 0x40,

        /// <summary>
        /// V1 instrument is connected, so it should be updated using dfu_update_image_v1.
        /// </summary>
        WrongInstrumentV1 = 0x78,

        /// <summary>
        /// V2 instrument is connected, but update manifest does not describe the V2 file.
        /// </summary>
        WrongInstrumentV2 = 0xC9,

        /// <summary>
        /// Unexpected command according to the DFU state machine
        /// </summary>
        UnexpectedCmd = 0x80,

        /// <summary>
        /// No DFU session detected.
        /// </summary>
        NoDfuSession = 0xC0,

        /// <summary>
        /// Wrong token sent with dfu_fetch_version.
        /// </summary>
        WrongToken = 0xC1,

        /// <summary>
        /// No DFU signature found in the RAM image so the program will not be booted from RAM.
        /// </summary>
        AppNotConfirmed = 0xC2,

        /// <summary>
        /// Current RAM (immutable part) or NVM app does not match what is specified by the DFU config.
        /// </summary>
        WrongBootedApplication = 0xC3,

        /// <summary>
        /// App version specified by the DFU Manifest does not match what is currently running in memory plus a possibly customized NVM setup.
        /// Or the instrument hardware does not support the specified application version.
        /// </summary>
        IllegalManifestAppVersion = 0xC4,

        /// <summary>
        /// HwPlatConf specified by the DFU Manifest does not match the one specified in the instrument immutable part of the nvram.
        /// </summary>
        IllegalManifestHwPlatConf = 0xC5,

        /// <summary>
        /// DFU Manifest contains a hash algorithm that is not supported.
        /// </summary>
        IllegalManifestWrongHashAlgorithm = 0xC6,

        /// <summary>
        /// Signature in the manifest does not match what the instrument calculated from the manifest.
        /// </summary>
        IllegalManifestSignature = 0xC7,

        /// <summary>
        /// Manifest does not support or match the current firmware setup of the instrument.
        /// </summary>
        IllegalManifestFwSetup = 0xC8,

        /// <summary>
        /// Service is busy or another session is running
        /// </summary>
        SessionExistsOtherClient = 0xE0,

        /// <summary>
        /// 0xE2 is LowBattery here but a chunk transfer error in DeviceDataUpdateCommandStatus.
        /// Chunk errors here use 0xE5.
        /// </summary>
        LowBattery = 0xE2,

        ChunkTransferError = 0xE5
    }
}
