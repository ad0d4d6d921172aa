/*
 * Fetches app rating settings from the capability service and turns them into a validated
 * AppRatingParameters record. LoadParameters awaits the client and returns null at once when the
 * result is not a retrieved capability. Otherwise it passes the retrieved DTO to
 * TryGetAppRatingParameters, which rejects it if any field is missing or any version string fails
 * to parse. Each run is logged as started and then as succeeded or failed, and the caller gets
 * either a complete record or null.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;

namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public sealed class AppRatingParameterLoader : IAppRatingParameterLoader
{
    private readonly ICapabilityClient<AppRatingCapabilityDto> _capabilityClient;
    private readonly IAppLogger<AppRatingParameterLoader> _logger;

    public AppRatingParameterLoader(
        ICapabilityClient<AppRatingCapabilityDto> capabilityClient,
        IAppLogger<AppRatingParameterLoader> logger)
    {
        _capabilityClient = capabilityClient;
        _logger = logger;
    }

    public async Task<AppRatingParameters?> LoadParameters()
    {
        _logger.LogOperationStarted();

        var capabilityResult = await _capabilityClient.GetCapabilityData();
        // Any result other than a successful retrieval yields null, so callers must handle a
        // missing parameter set.
        if (capabilityResult is not CapabilityRetrieved<AppRatingCapabilityDto> appRatingRetrieved)
        {
            _logger.LogOperationFailed("Could not retrieve data from CCS");
            return null;
        }

        if (TryGetAppRatingParameters(appRatingRetrieved, out var appRatingParameters))
        {
            _logger.LogOperationSucceeded();
        }
        else
        {
            _logger.LogOperationFailed("Could not create AppRatingCapabilityDto)");
        }

        // On the failure path the out value is null, so a DTO that was retrieved but is incomplete
        // also returns null.
        return appRatingParameters;
    }

    private bool TryGetAppRatingParameters(CapabilityRetrieved<AppRatingCapabilityDto> dto, out AppRatingParameters? appRatingParameters)
    {
        // These names bind by position in the DTO's deconstruction, so their order must match it
        // exactly or values land in the wrong variables.
        var (isEnabled,
                requiredActiveDaysLastWeek,
                requiredDaysFromInstallation,
                minimumHdGeneration,
                rechargeableHiRequired,
                noTinnitusProgramsRequired,
                noTvaRequired,
                androidMinimumVersion,
                androidRequiresStickyConnectionEnabled,
                androidMinimumRamGb,
                androidMinimumScreenDiagonalInch,
                androidMaximumScreenDiagonalInch,
                iosMinimumVersion,
                iosSupportIpad,
                iosMinimumScreenWidth)
                = dto.CapabilityDto;

        // The check is all-or-nothing: a single null field or an unparsable version rejects the
        // whole set. Version.TryParse needs at least major.minor, so "5.0" parses but "5" or null
        // fails.
        if (isEnabled == null ||
            requiredActiveDaysLastWeek == null ||
            requiredDaysFromInstallation == null ||
            !Version.TryParse(minimumHdGeneration, out var parsedMinimumHdGeneration) ||
            rechargeableHiRequired == null ||
            noTinnitusProgramsRequired == null ||
            noTvaRequired == null ||
            !Version.TryParse(androidMinimumVersion, out var parsedAndroidMinimumVersion) ||
            androidRequiresStickyConnectionEnabled == null ||
            androidMinimumRamGb == null ||
            androidMinimumScreenDiagonalInch == null ||
            androidMaximumScreenDiagonalInch == null ||
            !Version.TryParse(iosMinimumVersion, out var parsedIosMinimumVersion) ||
            iosSupportIpad == null ||
            iosMinimumScreenWidth == null
            )
        {
            appRatingParameters = null;
            return false;
        }

        // This is reached only when every field passed the check above, so each .Value here is
        // non-null.
        appRatingParameters = new AppRatingParameters(
            isEnabled.Value,
            requiredActiveDaysLastWeek.Value,
            requiredDaysFromInstallation.Value,
            parsedMinimumHdGeneration,
            rechargeableHiRequired.Value,
            noTinnitusProgramsRequired.Value,
            noTvaRequired.Value,
            parsedAndroidMinimumVersion,
            androidRequiresStickyConnectionEnabled.Value,
            androidMinimumRamGb.Value,
            androidMinimumScreenDiagonalInch.Value,
            androidMaximumScreenDiagonalInch.Value,
            parsedIosMinimumVersion,
            iosSupportIpad.Value,
            iosMinimumScreenWidth.Value);
        return true;
    }
}
