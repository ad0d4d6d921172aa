/*
 * Lists the status codes reported for GATT operations and connection changes as numbers that
 * callers can compare with raw values. Each Conn* member reuses a number already held by a GATT
 * member, so each such pair is one value: ConnOK and Success are both 0, and ConnError and Error
 * are both 133.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public enum BluetoothGattStatus
	{
		Success = 0,
		InvalidHandle = 1,
		ReadNotPermitted = 2,
		WriteNotPermitted = 3,
		InvalidPdu = 4,
		InsufficientAuthentication = 5,
		RequestNotSupported = 6,
		InvalidOffset = 7,
		InsufficientAuthorization = 8,
		PrepareQueueFull = 9,
		AttributeNotFound = 10,
		AttributeNotLong = 11,
		InsufficientKeySize = 12,
		InvalidAttributeLength = 13,
		ErrorUnlikely = 14,
		InsufficientEncryption = 15,
		UnsupportedGroupType = 16,
		InsufficientResources = 17,
		NoResources = 128,
		InternalError = 129,
		WrongState = 130,
		DbFull = 131,
		Busy = 132,
		Error = 133,
		CmdStarted = 134,
		IllegalParameter = 135,
		Pending = 136,
		AuthFail = 137,
		More = 138,
		InvalidCfg = 139,
		ServiceStarted = 140,
		EncryptedNoMITM = 141,
		NotEncrypted = 142,
		ConnectionCongested = 143,
		DuplicateRegistration = 144,
		AlreadyOpen = 145,
		Cancel = 146,
		ConnAttemptTimedOut = 147,
		CCCCfgError = 253,
		PrcAlreadyInprogress = 254,
		OutOfRange = 255,
		Failure = 257,
		/// <summary>
		/// Because ConnOK equals Success, a switch cannot use both as case labels, and ToString on
		/// 0 may print either name.
		/// </summary>
		ConnOK = 0,
		ConnL2CFailure = 1,
		ConnTimeout = 8,
		ConnTerminatedByPeerUser = 19,
		ConnTerminatedByPowerOff = 21,
		ConnTerminatedByLocalHost = 22,
		ConnLMPTimeout = 34,
		ConnFailToEstablish = 62,
		ConnTerminatedMICFailure = 63,
		ConnError = 133,
		ConnAttemptTimeout = 147,
		ConnCancel = 256,
		NoConnToCancel = 257,
		/// <summary>
		/// None, AndroidDisconnectWithoutGattStatusError and Unknown sit at 65520 to 65522, far
		/// above the other codes.
		/// </summary>
		None = 65520,
		AndroidDisconnectWithoutGattStatusError = 65521,
		Unknown = 65522
	}
}
