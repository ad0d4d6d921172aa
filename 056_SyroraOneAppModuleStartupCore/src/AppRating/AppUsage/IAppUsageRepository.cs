/*
 * Records app usage and counts distinct active days in the last week.
 */
namespace Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;

public interface IAppUsageRepository
{
    Task SaveUsage();
    Task<int> GetActiveDaysInLastWeek();
}
