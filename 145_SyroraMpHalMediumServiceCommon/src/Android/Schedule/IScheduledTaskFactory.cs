/*
 * Creates a scheduled task that runs an action after a given delay.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.Schedule
{
	public interface IScheduledTaskFactory
	{
		IScheduledTask CreateDelayTask(TimeSpan timeSpan, Action action);
	}
}
