using System;
using System.Linq;

namespace Galmeria.Cosmos
{
    public partial class SagaProtocol : Galmeria.Cosmos.NautilusProtocol
    {
        #region Callbacks
        /**
         * Callback handler for Aurora set Gecko default parameters. 

         */
        public delegate void AuroraSettingsSetGeckoDefaultParametersResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora start calibration mic match. 

         */
        public delegate void AuroraSettingsStartMicMatchCalibrationResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora start calibration mic level. 

         */
        public delegate void AuroraSettingsStartMicLevelCalibrationResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora stop mic level calibration and commit result. 

         */
        public delegate void AuroraSettingsStopMicLevelCalibrationAndCommitResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora stop mic calibration an commit result. 

         */
        public delegate void AuroraSettingsStopMicCalibrationAndCommitResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora read mic calibration result. 

         */
        public delegate void AuroraSettingsReadMicLevelCalibResultResponse(byte CalibrationStatus, byte[] CalibrationValue, byte Status, object handle);

        /**
         * Callback handler for Aurora read mic IDX calibration result. 

         */
        public delegate void AuroraSettingsReadMicLevelIDXCalibResultResponse(byte[] CalibrationValue, byte Status, object handle);

        /**
         * Callback handler for Aurora read mic match band x calibration result. 

         */
        public delegate void AuroraSettingsReadMicMatchBandXCalibResultResponse(byte CalibrationStatus, byte[] CalibrationValue, byte Status, object handle);

        /**
         * Callback handler for Aurora start boundary scan. 

         */
        public delegate void AuroraSettingsEnableBoundaryScanResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora start MIC to I2S. 

         */
        public delegate void AuroraSettingsStartMICtoI2SResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora stop MIC to I2S. 

         */
        public delegate void AuroraSettingsStopMICtoI2SResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora PreRead BT Address. 

         */
        public delegate void AuroraSettingsPreReadBdAddrResponse(byte Status, object handle);

        /**
         * Callback handler for request BD address. 

         */
        public delegate void AuroraSettingsReadBdAddrResponse(byte[] BdAddr, byte Status, object handle);

        /**
         * Callback handler for Aurora enable continuous TX. 

         */
        public delegate void AuroraSettingsEnableContinuousTxResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora disable continuous TX. 

         */
        public delegate void AuroraSettingsDisableContinuousTxResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora start I2S loop back. 

         */
        public delegate void AuroraSettingsStartI2sLoopBackResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora stop I2S loop back. 

         */
        public delegate void AuroraSettingsStopI2sLoopBackResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora start. 

         */
        public delegate void AuroraSettingsStartResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora stop. 

         */
        public delegate void AuroraSettingsStopResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora Update Pa Register. 

         */
        public delegate void AuroraSettingsUpdatePaRegisterResponse(byte Status, object handle);

        /**
         * Callback handler for Aurora Write BT Address. 

         */
        public delegate void AuroraSettingsWriteBdAddrResponse(byte Status, object handle);

        /**
         * Callback handler for Get Aurora version. 

         */
        public delegate void AuroraSettingsInfoVersionResponse(byte InVersion, byte Status, object handle);

        /**
         * Callback handler for Get Aurora version. 

         */
        public delegate void AuroraSystemInfoVersionResponse(byte InVersion, byte Status, object handle);

        /**
         * Callback handler for Echo Data from Aurora. 

         */
        public delegate void AuroraSystemTestEchoResponse(byte InDataSize, byte[] InData, byte Status, object handle);

        /**
         * Callback handler for command GetPairedDeviceList. 

         */
        public delegate void ServiceGetPairedDeviceListResponse(char[] Devices, object handle);

        /**
         * Callback handler for Local Channel Response. 

         */
        public delegate void ServiceGetLocalAddrResponse(char[] LocalAddr, object handle);

        #endregion
        #region Events
        /**
         * Event handler for event VmMsg. 

         */
        public delegate void CsrBcspVmMsgEvent(ushort Length, ushort Type, ushort[] Data);

        /**
         * Event handler for event LinkStatus. 

         */
        public delegate void CsrBcspLinkStatusEvent(byte Status);

        /**
         * Event handler for event HqCmd. 

         */
        public delegate void CsrBcspHqCmdEvent(ushort Type, ushort Length, ushort Seqno, ushort Varid, ushort Status, ushort[] Payload);

        /**
         * Event handler for event HciEvent. 

         */
        public delegate void CsrBcspHciEventEvent(byte EventCode, byte ParamsLengthOut, byte[] ParamsOut);

        #endregion
    }

    /// <summary>
    /// Indicates mode of Saga device (loader / sevice / application)
    /// </summary>
    public enum ESagaDeviceMode
    {
        /// <summary>
        /// Each value is fixed by the explicit assignment, not by its position in the list, so
        /// reordering the members leaves the numbers unchanged.
        /// </summary>
        LOADER = 0,
        /// <summary>
        /// SERVICE is 2 and APPLICATION is 1, so the numeric order of the values differs from the
        /// order the members are listed in. Any code that compares modes by size, or walks them as
        /// a range, has to use the numbers.
        /// </summary>
        SERVICE = 2,
        /// <summary>
        /// Never renumber a mode to match the listing order. A stored or exchanged number would
        /// then map to a different mode without any error.
        /// </summary>
        APPLICATION = 1,
        /// <summary>
        /// UNKNOWN sits at 0xFF, far from the numbered modes, so it cannot collide with one of
        /// them. An enum accepts any int, so a cast from a number outside 0, 1, 2 and 0xFF still
        /// gives a value that is none of the named modes.
        /// </summary>
        UNKNOWN = 0xFF
    }

}
