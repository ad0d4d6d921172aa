/*
 * Holds two concurrent dictionaries, both keyed by a string: a busy flag, and the last background
 * noise level with its timestamp. A value is stored only for keys that already have a busy entry.
 * Readers get -1 when nothing is stored.
 */
using System;
using System.Collections.Concurrent;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// One cached measurement: the value and the time it was stored, which readers compare against
    /// the current time.
    /// </summary>
    public class CachedNoiseLevelEntry
    {
        public DateTime ResultUpdatedTime;
        public double ResultValue;
    }

    [Export(typeof(IInSituAudiometryManagerCache), IsSingleton = true)]
    internal class InSituAudiometryManagerCache : IInSituAudiometryManagerCache
    {
        /// <summary>
        /// The presence of a key, not its bool value, is what lets
        /// SetLastMeasuredBackgroundNoiseLevel store a result for that key.
        /// </summary>
        private ConcurrentDictionary<string, bool> backgroundNoiseLevelBusy;
        private ConcurrentDictionary<string, CachedNoiseLevelEntry> lastMeasuredBackgroundNoiseLevel;

        public InSituAudiometryManagerCache()
        {
            backgroundNoiseLevelBusy = new ConcurrentDictionary<string, bool>();
            lastMeasuredBackgroundNoiseLevel = new ConcurrentDictionary<string, CachedNoiseLevelEntry>();
        }

        /// <summary>
        /// Empties both maps. Until a busy flag is set again for a key, new results for it are
        /// dropped.
        /// </summary>
        public void Clear()
        {
            if (lastMeasuredBackgroundNoiseLevel != null)
            {
                lastMeasuredBackgroundNoiseLevel.Clear();
            }
            if (backgroundNoiseLevelBusy != null)
            {
                backgroundNoiseLevelBusy.Clear();
            }
        }

        public CachedNoiseLevelEntry GetLastMeasuredBackgroundNoiseLevel(string key, DateTime currentTime)
        {
            var lastMeasuredNoiseLevel = new CachedNoiseLevelEntry() { ResultUpdatedTime = currentTime, ResultValue = -1 };
            // TryGetValue sets its out value to null on a miss, replacing the object built above.
            // That is why the entry is rebuilt here, with -1 stamped at currentTime.
            if (!lastMeasuredBackgroundNoiseLevel.TryGetValue(key, out lastMeasuredNoiseLevel))
            {
                lastMeasuredNoiseLevel = new CachedNoiseLevelEntry(){ResultUpdatedTime = currentTime, ResultValue = -1};
            }

            return lastMeasuredNoiseLevel;
        }

        public void SetLastMeasuredBackgroundNoiseLevel(string key, double value, DateTime currentTime)
        {
            // Only ContainsKey is checked, so a key whose flag was set back to false still accepts
            // new values.
            if (!backgroundNoiseLevelBusy.ContainsKey(key))
            {
                // disable updates if result is not requested
                return;
            }

            // if connection key currently enabled, enable updates and update cached noise level
            lastMeasuredBackgroundNoiseLevel.AddOrUpdate(
                key,
                new CachedNoiseLevelEntry() { ResultUpdatedTime = currentTime, ResultValue = value },
                (prevKey, prevEntry) => new CachedNoiseLevelEntry() { ResultUpdatedTime = currentTime, ResultValue = value }
            );
        }

        /// <summary>
        /// A key that was never set reads as not busy.
        /// </summary>
        public bool IsBackgroundNoiseLevelBusy(string key)
        {
            bool isBusy = false;

            if (!backgroundNoiseLevelBusy.TryGetValue(key, out isBusy))
            {
                isBusy = false;
            }
            return isBusy;
        }

        public void SetBackgroundNoiseLevelBusy(string key, bool value)
        {
            backgroundNoiseLevelBusy.AddOrUpdate(
                key,
                value,
                (s, b) => value
            );
        }
    }
}
