/*
 * Starts Bluetooth status monitoring for a medium availability callback handler and stops it.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IBluetoothStatusEventHandler : IDisposable
	{
		void StartBluetoothStatusMonitoring(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler);
		void StopBluetoothStatusMonitoring();
	}
}
