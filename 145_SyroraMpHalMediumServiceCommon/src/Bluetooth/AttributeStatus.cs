/*
 * ATT response statuses. InsufficientResources is 143 here but 17 in BluetoothGattStatus, so
 * values cannot be cast between the two.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public enum AttributeStatus
	{
		Success = 0,
		ReadNotPermitted = 2,
		WriteNotPermitted = 3,
		InsufficientAuthentication = 5,
		RequestNotSupported = 6,
		InvalidOffset = 7,
		InvalidAttributeLength = 13,
		InsufficientEncryption = 15,
		InsufficientResources = 143,
		Failure = 257
	}
}
