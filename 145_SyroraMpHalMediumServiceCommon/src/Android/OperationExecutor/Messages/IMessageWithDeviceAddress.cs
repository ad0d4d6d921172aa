/*
 * Internal contract for messages that carry a device address string.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages
{
	internal interface IMessageWithDeviceAddress
	{
		string Address { get; }
	}
}
