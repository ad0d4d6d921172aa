using System;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters;

namespace Syrora.MpHal.MediumService.Common.Android.AndroidAbstractions
{
	/// <summary>
	/// A response filter that raises the characteristic value changes it sees. Must be disposed.
	/// </summary>
	public interface ICharacteristicChangedFilter : ICommandResponseFilter, ICharacteristicObserver, IDisposable
	{
	}
}
