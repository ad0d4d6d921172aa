using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model
{
    /// <summary>
    /// AppRating capability DTO.
    /// </summary>
    /// <param name="AppRatingEnabled">Determines if app rating popup is enabled.</param>
    /// <param name="RequiredActiveDaysLastWeek">Active days in the last week.</param>
    /// <param name="RequiredDaysFromInstallation">Days from installation.</param>
    /// <param name="RequiredMinimumHdGeneration">Minimum required hearing device.</param>
    /// <param name="RequiredRechargeableHi">Requirement - rechargeable Hi.</param>
    /// <param name="RequiredNoTinnitusPrograms">Requirement - no tinnitus programs.</param>
    /// <param name="RequiredNoTva">Requirement - no TVA.</param>
    /// <param name="AndroidMinimumVersion">Minimum Android version to be shown the popup.</param>
    /// <param name="AndroidRequiredStickyConnectionEnabled">Requirement - sticky connection enabled.</param>
    /// <param name="AndroidMinimumRamGigabytes">Requirement - minimum required RAM size to be shown the popup.</param>
    /// <param name="AndroidMinimumScreenDiagonalInch">Requirement - minimum screen size (diagonal) to be shown the popup.</param>
    /// <param name="AndroidMaximumScreenDiagonalInch">Requirement - maximum screen size (diagonal) to be shown the popup.</param>
    /// <param name="IosMinimumVersion">Minimum required iOS version.</param>
    /// <param name="IosSupportIpad">Indicates if the popup is supported on iPad .</param>
    /// <param name="IosMinimumScreenWidth">Requirement - minimum screen width to be shown the popup.</param>
    public sealed record AppRatingCapabilityDto(
        [property: JsonPropertyName("app_rating_enabled")] bool? AppRatingEnabled,
        [property: JsonPropertyName("required_active_days_last_week")] int? RequiredActiveDaysLastWeek,
        [property: JsonPropertyName("required_days_from_installation")] int? RequiredDaysFromInstallation,
        [property: JsonPropertyName("required_minimum_hd_generation")] string RequiredMinimumHdGeneration,
        [property: JsonPropertyName("required_rechargeable_hi")] bool? RequiredRechargeableHi,
        [property: JsonPropertyName("required_no_tinnitus_programs")] bool? RequiredNoTinnitusPrograms,
        [property: JsonPropertyName("required_no_tva")] bool? RequiredNoTva,
        [property: JsonPropertyName("android_minimum_version")] string AndroidMinimumVersion,
        [property: JsonPropertyName("android_required_sticky_connection_enabled")] bool? AndroidRequiredStickyConnectionEnabled,
        [property: JsonPropertyName("android_minimum_ram_gigabytes")] double? AndroidMinimumRamGigabytes,
        [property: JsonPropertyName("android_minimum_screen_diagonal_inch")] double? AndroidMinimumScreenDiagonalInch,
        [property: JsonPropertyName("android_maximum_screen_diagonal_inch")] double? AndroidMaximumScreenDiagonalInch,
        [property: JsonPropertyName("ios_minimum_version")] string IosMinimumVersion,
        [property: JsonPropertyName("ios_support_ipad")] bool? IosSupportIpad,
        [property: JsonPropertyName("ios_minimum_screen_width_px")] int? IosMinimumScreenWidth);
}
