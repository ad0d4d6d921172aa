/*
 * Creates a fitting service for a device and crypto provider, and exposes a Definition mapping
 * strings to string sequences.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IFittingServiceFactory
	{
		IFittingService Create(IBluetoothLeDevice device, ICrypto cryptoProvider);

		IDictionary<string, IEnumerable<string>> Definition { get; }
	}
}
