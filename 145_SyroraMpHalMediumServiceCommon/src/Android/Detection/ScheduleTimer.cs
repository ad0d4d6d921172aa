/*
 * Starts a one-shot System.Timers.Timer that calls the handler once after the given milliseconds;
 * the caller receives the running timer and is responsible for stopping or disposing it.
 */
using Timer = System.Timers.Timer;
using System.Timers;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    internal class ScheduleTimer: IScheduleTimer
    {

        public Timer Schedule(ElapsedEventHandler eventHandler, int timer)
        {
            Timer disconnectTimer = new Timer(timer);
            disconnectTimer.Elapsed += eventHandler;
            disconnectTimer.AutoReset = false;
            disconnectTimer.Start();

            return disconnectTimer;
        }
    }
}
