/*
 * Command response filter that is also disposable and is told of discovered devices.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
	public interface IScanningStateTrackingFilter : ICommandResponseFilter, IDisposable
	{
		void DeviceDiscovered(IBleDevice device);
	}
}
