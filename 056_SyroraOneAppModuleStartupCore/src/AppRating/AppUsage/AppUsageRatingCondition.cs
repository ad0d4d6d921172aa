/*
 * Decides whether app usage qualifies for a rating prompt: the app must have been installed for
 * the required number of days and used on enough distinct days in the last week. Both checks
 * always run, and the usage check reads and prunes the usage repository. A configuration switch
 * can force a pass, but the real result is still computed and logged first.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts;

namespace Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;

public sealed class AppUsageRatingCondition : IAppRatingCondition
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IVersionTrackingWrapper _versionTracking;
    private readonly IAppUsageRepository _appUsageRepository;
    private readonly IAppConfiguration _appConfiguration;
    private readonly IAppLogger<AppUsageRatingCondition> _logger;

    public AppUsageRatingCondition(
        IDateTimeProvider dateTimeProvider,
        IVersionTrackingWrapper versionTracking,
        IAppUsageRepository appUsageRepository,
        IAppConfiguration appConfiguration,
        IAppLogger<AppUsageRatingCondition> logger)
    {
        _dateTimeProvider = dateTimeProvider;
        _versionTracking = versionTracking;
        _appUsageRepository = appUsageRepository;
        _appConfiguration = appConfiguration;
        _logger = logger;
    }

    public async Task<bool> IsMet(AppRatingParameters parameters)
    {
        _logger.Debug("Checking AppUsage condition for app rating");
        var result = await IsAppUsageConditionMet(parameters);
        // The switch is checked after evaluation so the logs still show the real result, and the
        // usage query prunes old records either way.
        if (_appConfiguration.AppRatingShouldIgnoreAppUsageCondition)
        {
            _logger.Debug("App usage condition ignored on this environment. Read result:");
            _logger.LogConditionStatus(result);
            return true;
        }
        _logger.LogConditionStatus(result);
        return result;
    }

    private async Task<bool> IsAppUsageConditionMet(AppRatingParameters parameters)
    {
        var isAppInstalledEnoughDays = IsAppInstalledForRequiredPeriod(parameters);
        var wasAppUsedEnoughLastWeek = await WasAppUsedEnoughLastWeek(parameters);
        // Both checks run before combining, so the usage repository is queried and pruned even
        // when the installation age already fails.
        return isAppInstalledEnoughDays && wasAppUsedEnoughLastWeek;
    }

    private bool IsAppInstalledForRequiredPeriod(AppRatingParameters parameters)
    {
        var firstLaunch = _versionTracking!.FirstEverLaunchDate;
        // Days truncates to whole days: an installation 2 days 23 hours ago gives 2, which fails a
        // requirement of 3.
        var daysFromInstallation = (_dateTimeProvider.GetCurrentUtc() - firstLaunch).Days;
        _logger.Debug(
            "App installed for: {daysFromInstallation}. Required: {parameters_RequiredDaysFromInstallation}",
            daysFromInstallation, parameters.RequiredDaysFromInstallation);
        return daysFromInstallation >= parameters.RequiredDaysFromInstallation;
    }

    private async Task<bool> WasAppUsedEnoughLastWeek(AppRatingParameters parameters)
    {
        var usagesLastWeek = await _appUsageRepository.GetActiveDaysInLastWeek();
        _logger.Debug(
            "Last week app was used: {usagesLastWeek}. Required: {parameters_RequiredActiveDaysLastWeek}",
            usagesLastWeek, parameters.RequiredActiveDaysLastWeek);
        return usagesLastWeek >= parameters.RequiredActiveDaysLastWeek;
    }
}
