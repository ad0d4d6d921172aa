/*
 * Groups six characteristics: XBleHearingInstrumentId, DeviceTypeInput, and an in and out pair
 * each for fitting messages and fitting transport.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IGalmeriaFittingCharacteristics
	{
		IGattCharacteristic XBleHearingInstrumentId { get; }
		IGattCharacteristic DeviceTypeInput { get; }
		IGattCharacteristic FittingMessageIn { get; }
		IGattCharacteristic FittingMessageOut { get; }
		IGattCharacteristic FittingTransportIn { get; }
		IGattCharacteristic FittingTransportOut { get; }
	}
}
