/*
 * Message kinds, from Request at 0 to Indication at 5.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public enum MessageType
	{
		Request = 0,
		Response = 1,
		Command = 2,
		Notification = 3,
		Confirmation = 4,
		Indication = 5
	}
}
