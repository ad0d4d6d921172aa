/*
 * GATT service on a server, primary or not, holding characteristics added one at a time.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IGattService
	{
		IGattServer Server { get; }
		string Uuid { get; }
		bool IsPrimary { get; }

		void AddCharacteristic(IGattCharacteristic characteristic);

		IReadOnlyList<IGattCharacteristic> Characteristics { get; }
	}
}
