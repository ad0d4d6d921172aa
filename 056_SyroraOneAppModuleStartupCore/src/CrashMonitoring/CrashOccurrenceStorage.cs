/*
 * Keeps up to three crash timestamps in app preferences under one key, with an in-memory list
 * mirroring the last write. Adding reads the stored times in order, drops the earliest when three
 * are already stored, appends the current time and writes the list back. Removing deletes one
 * matching time. Reads return the cached list once any add or remove has run in this instance, and
 * otherwise read preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring
{
    public sealed class CrashOccurrenceStorage : ICrashOccurrenceStorage
    {
        private IPreferencesWrapper _preferencesWrapper;
        private IDateTimeProvider _dateTimeProvider;
        private const string CrashOccurrenceKey = "CrashOccurrenceKey";
        private const int StorageCapacity = 3;
        private List<DateTime>? _crashOccurrencesCache;

        public CrashOccurrenceStorage(IPreferencesWrapper preferencesWrapper, IDateTimeProvider dateTimeProvider)
        {
            _preferencesWrapper = preferencesWrapper;
            _dateTimeProvider = dateTimeProvider;
        }

        public void AddCrashOccurrence()
        {
            var crashOccurrences = _preferencesWrapper
                .GetIEnumerable<DateTime>(CrashOccurrenceKey, Enumerable.Empty<DateTime>())
                .Order()
                .ToList();
            
            // Example: stored [t1, t2, t3] sorted ascending; count 3 >= 3 drops t1, then now is
            // appended, giving [t2, t3, now].
            if (crashOccurrences.Count >= StorageCapacity)
            {
                crashOccurrences.RemoveAt(0);
            }

            crashOccurrences.Add(_dateTimeProvider.GetCurrent());

            _crashOccurrencesCache = crashOccurrences;

            _preferencesWrapper.SetIEnumerable(CrashOccurrenceKey, crashOccurrences);
        }

        public List<DateTime> GetCrashOccurrences()
        {
            // The cached list instance itself is returned, so callers share it; before any write,
            // each call builds a fresh list from preferences in stored order, unsorted.
            return _crashOccurrencesCache ??
                _preferencesWrapper
                    .GetIEnumerable<DateTime>(CrashOccurrenceKey, Enumerable.Empty<DateTime>())
                    .ToList();
        }

        public void RemoveCrashOccurrence(DateTime value)
        {
            var remainingOccurrences = _preferencesWrapper
                .GetIEnumerable<DateTime>(CrashOccurrenceKey, Enumerable.Empty<DateTime>())
                .ToList();
            
            // List.Remove drops only the first equal DateTime and does nothing if none matches;
            // the list is written back either way.
            remainingOccurrences.Remove(value);
            
            _crashOccurrencesCache = remainingOccurrences;

            _preferencesWrapper.SetIEnumerable(CrashOccurrenceKey, remainingOccurrences);
        }
    }
}
