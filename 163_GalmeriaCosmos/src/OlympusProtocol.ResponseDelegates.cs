/*
 * Declares delegate types nested in OlympusProtocol, a NautilusProtocol subclass. Each Aurora
 * delegate lists its payload fields first, then a byte Status, then an object handle. The CsrBcsp
 * delegates take only their own fields, with no handle.
 */
namespace Galmeria.Cosmos
{
    using System;
    using Galmeria.Cosmos;

    public partial class OlympusProtocol : NautilusProtocol
    {
        public delegate void AuroraSettingsReadBdAddrResponse(byte[] BdAddr, byte Status, object handle);
        /// <summary>
        /// CalibrationStatus is a separate byte from Status, so a receiver gets both.
        /// </summary>
        public delegate void AuroraSettingsReadMicLevelCalibResultResponse(byte CalibrationStatus, byte[] CalibrationValue, byte Status, object handle);
        /// <summary>
        /// Unlike its level and band neighbours, this one has no CalibrationStatus byte.
        /// </summary>
        public delegate void AuroraSettingsReadMicLevelIDXCalibResultResponse(byte[] CalibrationValue, byte Status, object handle);
        public delegate void AuroraSettingsReadMicMatchBandXCalibResultResponse(byte CalibrationStatus, byte[] CalibrationValue, byte Status, object handle);
        /// <summary>
        /// From here through WriteBdAddr, each delegate carries only Status and handle.
        /// </summary>
        public delegate void AuroraSettingsSetGeckoDefaultParametersResponse(byte Status, object handle);
        public delegate void AuroraSettingsStartI2sLoopBackResponse(byte Status, object handle);
        public delegate void AuroraSettingsStartMICtoI2SResponse(byte Status, object handle);
        public delegate void AuroraSettingsStartMicLevelCalibrationResponse(byte Status, object handle);
        public delegate void AuroraSettingsStartMicMatchCalibrationResponse(byte Status, object handle);
        public delegate void AuroraSettingsStartResponse(byte Status, object handle);
        public delegate void AuroraSettingsStopI2sLoopBackResponse(byte Status, object handle);
        public delegate void AuroraSettingsStopMICtoI2SResponse(byte Status, object handle);
        public delegate void AuroraSettingsStopMicCalibrationAndCommitResponse(byte Status, object handle);
        public delegate void AuroraSettingsStopMicLevelCalibrationAndCommitResponse(byte Status, object handle);
        public delegate void AuroraSettingsStopResponse(byte Status, object handle);
        public delegate void AuroraSettingsUpdatePaRegisterResponse(byte Status, object handle);
        public delegate void AuroraSettingsWriteBdAddrResponse(byte Status, object handle);
        /// <summary>
        /// The version arrives as one byte.
        /// </summary>
        public delegate void AuroraSystemInfoVersionResponse(byte InVersion, byte Status, object handle);
        /// <summary>
        /// InDataSize comes as its own byte beside the InData array.
        /// </summary>
        public delegate void AuroraSystemTestEchoResponse(byte InDataSize, byte[] InData, byte Status, object handle);
        /// <summary>
        /// ParamsLengthOut comes as a byte beside the ParamsOut array.
        /// </summary>
        public delegate void CsrBcspHciEventEvent(byte EventCode, byte ParamsLengthOut, byte[] ParamsOut);
        /// <summary>
        /// Every field is a ushort, and Payload is a ushort array rather than bytes.
        /// </summary>
        public delegate void CsrBcspHqCmdEvent(ushort Type, ushort Length, ushort Seqno, ushort Varid, ushort Status, ushort[] Payload);
        /// <summary>
        /// This event carries just one byte.
        /// </summary>
        public delegate void CsrBcspLinkStatusEvent(byte Status);
        /// <summary>
        /// Length and Type come before the ushort Data array, the reverse of the HqCmd order.
        /// </summary>
        public delegate void CsrBcspVmMsgEvent(ushort Length, ushort Type, ushort[] Data);
    }
}
