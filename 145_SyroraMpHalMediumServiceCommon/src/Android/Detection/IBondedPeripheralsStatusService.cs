/*
 * Disposable service that starts and stops monitoring given arrays of bonded ports.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
	public interface IBondedPeripheralsStatusService : IDisposable
	{
		void StartMonitoringPorts(string[] ports);
		void StopMonitoringPorts(string[] ports);
	}
}
