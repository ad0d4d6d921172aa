/*
 * Declares the device mode enumeration and, inside a partial LunaProtocol class derived from
 * NautilusProtocol, the delegate types that serve as callback signatures for protocol responses
 * and events. Most response delegates put any returned data first, then a Status byte, then an
 * object handle. The two Service responses have no Status, and the CsrBcsp and Mfi event delegates
 * have no handle. Only types are declared here, so no shared state and no call order is set.
 */
using System;




// Disable XML comment warning for this file.
#pragma warning disable 1591

namespace Galmeria.Cosmos
{
	/// <summary>
	/// The numeric values do not follow declaration order: LOADER is 0, APPLICATION is 1 and
	/// SERVICE is 2. Code converting a raw number must go by value, so a value of 2 cast to this
	/// enum gives SERVICE, not APPLICATION.
	/// </summary>
	public enum ELunaDeviceMode
	{
		LOADER  = 0,
		SERVICE = 2,
		APPLICATION = 1,
		/// <summary>
		/// UNKNOWN is 0xFF, which is 255, set well apart from the three small values. Casting any
		/// other unlisted number to this enum still yields an unnamed value rather than UNKNOWN.
		/// </summary>
		UNKNOWN     =0xFF
	};

	/// <summary>
	/// Nautilus Protocol Class to handle NautilusProtocol
	/// </summary>
	public partial class LunaProtocol : NautilusProtocol
	{
		#region PUBLIC EVENT

	    #region Aurora Audio
	    /// <summary>
	    /// Two status-like bytes arrive in one callback, InStatus and then the trailing Status,
	    /// after InVersion.
	    /// </summary>
	    public delegate void	AuroraAudioInfoCompatibilityResponse(byte InVersion, byte InStatus, byte Status, object handle);
	    public delegate void	AuroraAudioInfoVersionResponse(byte InVersion, byte Status, object handle);
	    public delegate void	AuroraAudioAudioClearAudioInputResponse(byte Status, object handle);
	    /// <summary>
	    /// As in several delegates below, InStatus comes before the final Status, so a handler gets
	    /// two separate status bytes in that order.
	    /// </summary>
	    public delegate void	AuroraAudioAudioMixerOutConfigResponse(byte InStatus, byte Status, object handle);
	    public delegate void	AuroraAudioAudioMuteResponse(byte Status, object handle);
	    public delegate void	AuroraAudioAudioPlayResponse(byte Status, object handle);
	    public delegate void	AuroraAudioAudioResetResponse(byte Status, object handle);
	    public delegate void	AuroraAudioAudioSetOutputContentResponse(byte Status, object handle);
	    public delegate void	AuroraAudioAudioSetSampleRateResponse(byte InStatus, byte Status, object handle);
	    public delegate void	AuroraAudioAudioSetupAudioInputResponse(byte InStatus, byte Status, object handle);
	    public delegate void	AuroraAudioAudioStartOutputDDCResponse(byte InStatus, byte Status, object handle);
	    public delegate void	AuroraAudioAudioStartOutputI2SResponse(byte InStatus, byte Status, object handle);
	    public delegate void	AuroraAudioAudioStartOutputOBLEResponse(byte InStatus, byte Status, object handle);
	    public delegate void	AuroraAudioAudioStopOutputDDCResponse(byte Status, object handle);
	    public delegate void	AuroraAudioAudioStopOutputI2SResponse(byte Status, object handle);
	    public delegate void	AuroraAudioAudioStopOutputOBLEResponse(byte Status, object handle);

	    /// <summary>
	    /// The AudioManager group sits in the same region with the simplest shape: only Status and
	    /// handle.
	    /// </summary>
	    public delegate void AudioManagerCloseResponse(byte Status, object handle);
	    public delegate void AudioManagerStopResponse(byte Status, object handle);
	    public delegate void AudioManagerStartResponse(byte Status, object handle);
	    public delegate void AudioManagerConfigureResponse(byte Status, object handle);
	    public delegate void AudioManagerResetResponse(byte Status, object handle);
	    public delegate void AudioManagerOpenResponse(byte Status, object handle);
	    public delegate void AudioManagerRequestResponse(byte Status, object handle);
        #endregion

	    #region Aurora Connections Info
	    /// <summary>
	    /// The firmware version arrives split into Major, Minor and Revision bytes, ahead of
	    /// Status.
	    /// </summary>
	    public delegate void	AuroraConnectionInfoAuroraFWVersionResponse(byte Major, byte Minor, byte Revision, byte Status, object handle);
	    #endregion

	    #region Aurora DTM Test
	    /// <summary>
	    /// Two result arrays are delivered separately, and the signature does not fix their
	    /// lengths.
	    /// </summary>
	    public delegate void	AuroraDTMTestEndTestResponse(byte[] DTMTestResult1, byte[] DTMTestResult2, byte Status, object handle);
	    public delegate void	AuroraDTMTestStartResponse(byte Status, object handle);
	    public delegate void	AuroraDTMTestStartRxTestResponse(byte Status, object handle);
	    public delegate void	AuroraDTMTestStartTxTestResponse(byte Status, object handle);
	    public delegate void	AuroraDTMTestStopResponse(byte Status, object handle);
	    #endregion

	    #region Aurora Settings
	    public delegate void	AuroraSettingsCommitDtmAutoTestResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsCommitRF3FrequencyTrimResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsConfigureAudioSPIResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsControlCoexPinsResponse(byte CoexStatus, byte Status, object handle);
	    public delegate void	AuroraSettingsDisableContinuousTxResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsEnableBoundaryScanResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsEnableContinuousTxResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsInfoVersionResponse(byte InVersion, byte Status, object handle);
	    public delegate void	AuroraSettingsPreReadBdAddrResponse(byte Status, object handle);
	    /// <summary>
	    /// BdAddr is a byte array whose length the signature leaves open.
	    /// </summary>
	    public delegate void	AuroraSettingsReadBdAddrResponse(byte[] BdAddr, byte Status, object handle);
	    /// <summary>
	    /// The level and match-band reads carry a CalibrationStatus byte as well as the trailing
	    /// Status. The IDX variant on the next line carries only the value array.
	    /// </summary>
	    public delegate void	AuroraSettingsReadMicLevelCalibResultResponse(byte CalibrationStatus, byte[] CalibrationValue, byte Status, object handle);
	    public delegate void	AuroraSettingsReadMicLevelIDXCalibResultResponse(byte[] CalibrationValue, byte Status, object handle);
	    public delegate void	AuroraSettingsReadMicMatchBandXCalibResultResponse(byte CalibrationStatus, byte[] CalibrationValue, byte Status, object handle);
	    public delegate void	AuroraSettingsSetGeckoDefaultParametersResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStartI2sLoopBackResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStartMICtoI2SResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStartMicLevelCalibrationResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStartMicMatchCalibrationResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStartResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStopI2sLoopBackResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStopMICtoI2SResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStopMicCalibrationAndCommitResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStopMicLevelCalibrationAndCommitResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsStopResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsUpdatePaRegisterResponse(byte Status, object handle);
	    public delegate void	AuroraSettingsWriteBdAddrResponse(byte Status, object handle);
	    #endregion

	    #region Aurora System Info & Test
	    public delegate void AuroraSystemInfoVersionResponse(byte InVersion, byte Status, object handle);
	    /// <summary>
	    /// InDataSize is a byte, so it can express at most 255. InData is a separate array, and the
	    /// signature does not tie its length to that size.
	    /// </summary>
	    public delegate void AuroraSystemTestEchoResponse(byte InDataSize, byte[] InData, byte Status, object handle);
	    #endregion

	    /// <summary>
	    /// The CsrBcsp event delegates take no handle and, apart from this one, no Status.
	    /// </summary>
	    public delegate void CsrBcspLinkStatusEvent(byte Status);

	    /// <summary>
	    /// Data is a UInt16 array, passed alongside a separate Length and Type.
	    /// </summary>
	    public delegate void CsrBcspVmMsgEvent(ushort Length, ushort Type, UInt16[] Data);

	    public delegate void CsrBcspHciEventEvent(byte EventCode, byte ParamsLengthOut, byte[] ParamsOut);

	    /// <summary>
	    /// All five header fields are ushort, and Payload is a UInt16 array.
	    /// </summary>
	    public delegate void CsrBcspHqCmdEvent(ushort Type, ushort Length, ushort Seqno, ushort Varid, ushort Status, UInt16[] Payload);

	    /// <summary>
	    /// ResponseLength is passed separately from the Response array, together with a 32-bit
	    /// ReferenceId, and there is no handle.
	    /// </summary>
	    public delegate void MfiRequestAuthentificationChallengeResponseEventEvent(byte Status, byte[] Response, ushort ResponseLength, UInt32 ReferenceId);

	    #region Service

	    /// <summary>
	    /// Service responses carry no Status byte: the result arrives as a char array followed by
	    /// the handle.
	    /// </summary>
	    public delegate void ServiceGetLocalAddrResponse(char[] LocalAddr, object handle);

	    public delegate void ServiceGetPairedDeviceListResponse(char[] Devices, object handle);
	    
	    #endregion
#endregion
	};
}
