/*
 * Measures how long each string id has been outstanding. Add stamps the current local time for an
 * id and overwrites any earlier stamp. TryRemove removes the stamp and reports the elapsed time
 * and whether it passed the timeout, and the concurrent dictionary lets threads do both at once.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
    public class SimpleTimer : ISimpleTimer
    {
        public TimeSpan Timeout { get; }
        private readonly ConcurrentDictionary<string, DateTime> startTimes = new();

        public SimpleTimer(int timeout = 5000)
        {
            this.Timeout = TimeSpan.FromMilliseconds(timeout);
        }

        public void Add(string id)
        {
            this.startTimes.AddOrUpdate(id, DateTime.Now, (_, _) => DateTime.Now);
        }

        public bool TryRemove(string id, out TimeSpan elapsedTime, out bool hasTimeout)
        {
            if (this.startTimes.TryRemove(id, out var startTime))
            {
                elapsedTime = DateTime.Now - startTime;
                // The comparison is strict: with the default 5000 ms, exactly 5 s elapsed is not a
                // timeout.
                hasTimeout = elapsedTime > this.Timeout;
                return true;
            }

            elapsedTime = TimeSpan.Zero;
            hasTimeout = false;
            return false;
        }
    }
}
