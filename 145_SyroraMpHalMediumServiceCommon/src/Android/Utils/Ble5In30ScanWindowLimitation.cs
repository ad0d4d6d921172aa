/*
 * Tracks the last five scan start times and reports whether the oldest of them is less than thirty
 * seconds old. MarkScanningTime records a start. IsWithinWindow5Times compares the oldest recorded
 * start with the current time, sets SecondsStillInWindow, and logs a warning when it is still
 * inside the window. Both methods hold the same semaphore, so marking and checking do not
 * interleave.
 */
using System;
using System.Linq;
using System.Threading;
using Syrora.MpHal.HearingInstrumentCore.Extensions;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Android.Utils
{
    internal class Ble5In30ScanWindowLimitation : IBle5In30ScanWindowLimitation, IDisposable
    {
        private const int WindowSeconds = 30;
        private const int MaxStartsWithinWindow = 5;

        /// <summary>
        /// Start times ordered oldest first at index 0 and newest at the end. Entries never written
        /// stay DateTime.MinValue, so the check is false until five starts are marked.
        /// </summary>
        private readonly DateTime[] scanTimes = new DateTime[MaxStartsWithinWindow];
        private readonly SemaphoreSlim criticalSection = new SemaphoreSlim(1);

        private ILogger Logger { get; }

        public int SecondsStillInWindow { get; set; }

        private bool disposed;

        public Ble5In30ScanWindowLimitation(ILoggerProvider loggerProvider)
        {
            this.Logger = loggerProvider?.GetLogger(this.GetType().ToString());
        }

        public void MarkScanningTime()
        {
            try
            {
                criticalSection.Wait();
                // Shifts every entry one slot toward index 0, dropping the oldest, before the
                // newest goes into the last slot.
                Array.Copy(scanTimes, 1, scanTimes, 0, scanTimes.Length - 1);
                scanTimes[scanTimes.Length - 1] = GetCurrentDateTime();
                Logger?.Debug(() => string.Format("New scanning time marked."));
            }
            finally
            {
                criticalSection.Release();
            }
        }

        public bool IsWithinWindow5Times()
        {
            var isWithinWindow = false;
            try
            {
                this.criticalSection.Wait();
                var currentDateTime = this.GetCurrentDateTime();
                if (CheckIf5TimesInSlidingWindowLessThan30Seconds(currentDateTime))
                {
                    Logger?.Warn(() => $"Android scan window blocking, please wait {SecondsStillInWindow} seconds.");
                    isWithinWindow = true;
                }

                LogDebugInformation(currentDateTime);
            }
            finally
            {
                this.criticalSection.Release();
            }

            return isWithinWindow;
        }

        private void LogDebugInformation(DateTime currentDateTime)
        {
            var startedSecondsAgo = new int[this.scanTimes.Length];

            Enumerable.Range(0, this.scanTimes.Length).ForEach(i => startedSecondsAgo[i] = (int)(currentDateTime - this.scanTimes[i]).TotalSeconds);
            Logger?.Debug(() => $"scanTimes: Scan start history seconds {string.Join(",", startedSecondsAgo)}.");
        }

        private bool CheckIf5TimesInSlidingWindowLessThan30Seconds(DateTime currentDateTime)
        {
            // Only the oldest of the five stored starts matters. Starts at 0, 5, 10, 15 and 20 s
            // checked at 25 s give 25 < 30: true, with SecondsStillInWindow 5. Checked at 31 s
            // they give false, with SecondsStillInWindow -1.
            var seconds = (currentDateTime - this.scanTimes[0]).TotalSeconds;
            SecondsStillInWindow = WindowSeconds - (int)seconds;
            return seconds < WindowSeconds;
        }

        /// <summary>
        /// Virtual clock used for both marking and checking, so a subclass can supply its own time.
        /// </summary>
        public virtual DateTime GetCurrentDateTime()
        {
            return DateTime.Now;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                this.criticalSection.Dispose();
            }

            disposed = true;
        }
    }
}
