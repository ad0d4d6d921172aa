/*
 * Groups Utl characteristics: sequences of server input and server output characteristics, plus a
 * control characteristic and GattInfo.
 */
using System.Collections.Generic;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IUtlCharacteristics
	{
		IEnumerable<IGattCharacteristic> ServerInputsCharacteristic { get; }
		IEnumerable<IGattCharacteristic> ServerOutputsCharacteristic { get; }
		IGattCharacteristic UtlControlCharacteristic { get; }
		IGattCharacteristic GattInfo { get; }
	}
}
