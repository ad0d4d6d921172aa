/*
 * Creates DelayTask instances behind IScheduledTask; each call starts a new delay immediately.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.Schedule
{
    public class ScheduledTaskFactory : IScheduledTaskFactory
    {
        public IScheduledTask CreateDelayTask(TimeSpan timeSpan, Action action)
        {
            return new DelayTask(timeSpan, action);
        }
    }
}
