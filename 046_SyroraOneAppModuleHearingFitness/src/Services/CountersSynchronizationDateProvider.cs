/*
 * Records and reads back the time of the last counters synchronization in app preferences under
 * one fixed key: SetValue stores the current time from the injected clock, and GetValue turns a
 * missing key into null.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Services;

using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.InternalFramework.DateTime;

public sealed class CountersSynchronizationDateProvider : ICountersSynchronizationDateProvider
{
    private readonly IPreferencesWrapper _preferences;
    private readonly IDateTimeProvider _dateTimeProvider;
    private const string CountersSynchronizedKey = "HearingFitness_LastCountersSyncDate";

    public CountersSynchronizationDateProvider(IPreferencesWrapper preferences, IDateTimeProvider dateTimeProvider)
    {
        _preferences = preferences;
        _dateTimeProvider = dateTimeProvider;
    }

    public void SetValue()
    {
        _preferences.Set(CountersSynchronizedKey, _dateTimeProvider.GetCurrent());
    }

    public DateTime? GetValue()
    {
        // DateTime.MaxValue is the fallback when the key is absent, so it doubles as a sentinel,
        // and a stored value equal to MaxValue is also reported as null.
        var lastCountersSync = _preferences.Get(CountersSynchronizedKey, DateTime.MaxValue);
        if (lastCountersSync == DateTime.MaxValue)
        {
            return null;
        }

        return lastCountersSync;
    }
}
