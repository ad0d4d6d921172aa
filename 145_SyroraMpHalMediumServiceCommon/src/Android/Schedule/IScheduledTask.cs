/*
 * Cancellable scheduled work with a CompletionTask that can be awaited.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Android.Schedule
{
	public interface IScheduledTask
	{
		void Cancel();

		Task CompletionTask { get; }
	}
}
