/*
 * Schedules an elapsed handler on a System.Timers.Timer for an int interval and returns that
 * timer.
 */
using Timer = System.Timers.Timer;
using System.Timers;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
	internal interface IScheduleTimer
	{
		Timer Schedule(ElapsedEventHandler eventHandler, int timer);
	}
}
