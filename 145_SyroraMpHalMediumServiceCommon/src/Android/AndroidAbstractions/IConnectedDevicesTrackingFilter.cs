using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters;

namespace Syrora.MpHal.MediumService.Common.Android.AndroidAbstractions
{
	/// <summary>
	/// A response filter that tracks the GATT connection of each device and raises its state changes.
	/// </summary>
	public interface IConnectedDevicesTrackingFilter : ICommandResponseFilter, IConnectionStateObserver
	{
	}
}
