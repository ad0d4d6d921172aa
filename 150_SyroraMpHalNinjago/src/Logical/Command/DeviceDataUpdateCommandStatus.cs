using System.Linq;

namespace Syrora.MpHal.Ninjago.Logical.Command
{
    /// <summary>
    /// Status codes returned by data update commands. Ok shares the value 0x40 with
    /// DeviceUpdateCommandStatus, and several error values (0xC1 to 0xC8) overlap with it too, but
    /// the meanings differ, so always decode with the enum that belongs to the command.
    /// </summary>
    internal enum DeviceDataUpdateCommandStatus
    {
        Ok = 0x40,
        /// <summary>
        /// This transaction status sits among the data update codes, so a caller must handle it as
        /// well as the Ddu values.
        /// </summary>
        SopiTransNoTransactionFound = 0xD9,

        /// <summary>
        /// Unexpected command according to the DDU state machine
        /// </summary>
        DduUnexpectedCmd = 0x80,

        /// <summary>
        /// Wrong token it doesn’t match expected
        /// </summary>
        DduWrongToken = 0xC1,

        /// <summary>
        /// No DDU session detected
        /// </summary>
        DduNoDduSession = 0xC2,

        /// <summary>
        /// Current instrument state is not at the right stage of the update process for this manifest.
        /// </summary>
        DduServerUnsupportedPackage = 0xC3,

        /// <summary>
        /// App version specified by the DDU Manifest does not match the version in the current instrument.
        /// Or the instrument hardware does not support the specified application version.
        /// </summary>
        DduServerIllegalManifestAppVersion = 0xC4,

        /// <summary>
        /// HwPlatConf specified in the DDU Manifest does not match the one in the instrument.
        /// </summary>
        DduServerIllegalManifestHwPlatConf = 0xC5,

        /// <summary>
        /// DduApplicationUpdate Manifest contains a hash algorithm that is not supported.
        /// </summary>
        DduServerIllegalManifestWrongHashAlgo = 0xC6,

        /// <summary>
        /// Signature in the manifest does not match what the instrument calculated from the manifest.
        /// </summary>
        DduServerIllegalManifestSignature = 0xC7,

        /// <summary>
        /// Manifest does not support or match the current firmware setup of the instrument.
        /// </summary>
        DduServerIllegalManifestFwSetup = 0xC8,

        /// <summary>
        /// Generic DDU service error status.
        /// </summary>
        DduUpdateFailed = 0xE1,

        /// <summary>
        /// Corrupt chunk data. Important note: When this status is returned from the Site server. it indicates a corrupted transfer over PIF2. It means the instrument should restart
        /// </summary>
        DduServerDduChunkTransferError = 0xE2,

        // Names the error mapping uses for the package and manifest rejections above.
        InvalidSize = 201,
        WrongVersionField = 202,
        InvalidStructure = 203,
        WrongHashType = 204,
        WrongChecksum = 205,
        WrongFileName = 206
    }
}
