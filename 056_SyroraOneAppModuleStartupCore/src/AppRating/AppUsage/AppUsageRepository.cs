/*
 * Saves one dated usage record per call and counts the distinct days used within the last seven
 * days, deleting older records on each count. Dates come from the UTC clock, truncated to calendar
 * days.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;

public sealed class AppUsageRepository : IAppUsageRepository
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IRepository<AppUsage> _database;

    public AppUsageRepository(IDateTimeProvider dateTimeProvider, IRepository<AppUsage> database)
    {
        _dateTimeProvider = dateTimeProvider;
        _database = database;
    }

    /// <summary>
    /// Recomputed on each access; the cutoff is inclusive, so records dated exactly seven days ago
    /// still count.
    /// </summary>
    private DateOnly OneWeekAgo => DateOnly.FromDateTime(_dateTimeProvider.GetCurrentUtc()).AddDays(-7);

    public Task SaveUsage()
    {
        var now = DateOnly.FromDateTime(_dateTimeProvider.GetCurrentUtc());
        var appUsage = new AppUsage(Guid.NewGuid(), now);
        return _database.InsertAsync(appUsage);
    }

    public async Task<int> GetActiveDaysInLastWeek()
    {
        var allUsages = (await _database.GetAsync()).ToArray();
        await RemoveRetentionValues(allUsages);
        return CountActiveDaysLastWeek(allUsages);
    }

    private int CountActiveDaysLastWeek(IEnumerable<AppUsage> allUsages)
    {
        // Grouping by day of month collapses several saves on one date into a single active day.
        return allUsages.Where(usage => usage.Date >= OneWeekAgo).GroupBy(usage => usage.Date.Day).Count();
    }

    private Task RemoveRetentionValues(IEnumerable<AppUsage> usages)
    {
        return usages.Where(usage => usage.Date < OneWeekAgo).ForEachAsync(usage => _database.DeleteAsync(usage.Id));
    }
}
