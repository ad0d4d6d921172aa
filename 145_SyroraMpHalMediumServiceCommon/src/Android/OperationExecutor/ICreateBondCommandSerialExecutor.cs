/*
 * Disposable executor that enqueues bond creation for a device alongside a Task and returns a
 * bool.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	public interface ICreateBondCommandSerialExecutor : IDisposable
	{
		bool EnqueueCreateBond(IBleDevice device, Task resultTask);
	}
}
