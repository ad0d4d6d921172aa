/*
 * GATT service identified by a UUID string, with its characteristics as a sequence.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IGattService
	{
		string Uuid { get; }
		IEnumerable<IGattCharacteristic> Characteristics { get; }
	}
}
