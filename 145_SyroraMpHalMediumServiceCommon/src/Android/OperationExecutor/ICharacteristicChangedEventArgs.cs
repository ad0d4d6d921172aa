/*
 * Event data for a characteristic change: device, characteristic and the new value bytes.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	public interface ICharacteristicChangedEventArgs
	{
		IBleDevice Device { get; }
		IGattCharacteristic Characteristic { get; }
		byte[] NewValue { get; }
	}
}
