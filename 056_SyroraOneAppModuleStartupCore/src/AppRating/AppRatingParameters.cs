/*
 * Immutable record holding the app rating thresholds after validation: no member is nullable, and
 * the three version fields are already parsed into Version values.
 */
namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public sealed record AppRatingParameters(
    bool IsEnabled,
    int RequiredActiveDaysLastWeek,
    int RequiredDaysFromInstallation,
    Version RequiredMinimumHdGeneration,
    bool RechargeableHiRequired,
    bool NoTinnitusProgramsRequired,
    bool NoTvaRequired,
    Version AndroidMinimumVersion,
    bool AndroidRequiresStickyConnectionEnabled,
    double AndroidMinimumRamGigabytes,
    double AndroidMinimumScreenDiagonalInch,
    double AndroidMaximumScreenDiagonalInch,
    Version IosMinimumVersion,
    bool IosSupportIpad,
    int IosMinimumScreenWidth
)
{ }
