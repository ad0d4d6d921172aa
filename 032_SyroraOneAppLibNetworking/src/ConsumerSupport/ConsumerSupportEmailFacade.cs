/*
 * Decides, from a fetched capability record, whether consumer support email is offered, which
 * address to use and whether an encrypted log attachment can be sent. Each public method fetches
 * the record afresh through GetCapabilityDataAsync. That method turns the client result into an
 * OperationResult plus an optional DTO and logs a warning on each failure. Address lookup tries
 * the full underscore locale code first, then the region-free code, then a "fallback" entry if a
 * local toggle allows it.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.ConsumerSupport;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

using System.Linq;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.ConsumerSupport;

public sealed class ConsumerSupportEmailFacade : IConsumerSupportEmailFacade
{
    private readonly IAppLogger<ConsumerSupportEmailFacade> _appLogger;
    private readonly IFeatureToggleService _featureToggleService;
    private readonly ICapabilityClient<OneAppCapabilityDto> _oneAppCapabilityClient;
    private readonly ILocalFeatureToggles _localFeatureToggles;
    private readonly ILocalizer _localizer;

    public ConsumerSupportEmailFacade(ICapabilityClient<OneAppCapabilityDto> oneAppCapabilityClient,
        IAppLogger<ConsumerSupportEmailFacade> appLogger, IFeatureToggleService featureToggleService,
        ILocalFeatureToggles localFeatureToggles, ILocalizer localizer)
    {
        _oneAppCapabilityClient = oneAppCapabilityClient;
        _appLogger = appLogger;
        _featureToggleService = featureToggleService;
        _localFeatureToggles = localFeatureToggles;
        _localizer = localizer;
    }

    /// <summary>
    /// Returns true only when an address resolves for the current locale and the remote feature
    /// toggle is also on.
    /// </summary>
    public async Task<bool> CheckIfConsumerSupportIsAvailable()
    {
        ConsumerSupportCapabilityData data = await GetCapabilityDataAsync();
        var result = TryGetConsumerHappinessEmail(data.CapabilityDto) is not null;

        // The feature toggle service is queried only after an address was found; with no address
        // it is never called.
        if (result) result = await _featureToggleService.IsConsumerSupportEnabled();

        return result;
    }

    public async Task<ConsumerSupportFacadeParameter> GetConsumerSupportEmail()
    {
        ConsumerSupportCapabilityData data = await GetCapabilityDataAsync();
        // A missing address becomes an empty string while OperationResult still reports the fetch
        // outcome, so Success with an empty email means the record had no matching entry.
        var consumerSupportEmail = TryGetConsumerHappinessEmail(data.CapabilityDto) ?? string.Empty;

        return new ConsumerSupportFacadeParameter(data.OperationResult, consumerSupportEmail);
    }

    public async Task<bool> CheckIfEncryptedAttachmentIsAvailable()
    {
        ConsumerSupportCapabilityData data = await GetCapabilityDataAsync();
            
        // Needs both a non-empty encryption public key in the record and the local log-attachment
        // toggle; a null anywhere along the property chain gives false.
        return  !string.IsNullOrEmpty(data.CapabilityDto?.ConsumerEmails?.EncryptionPublicKey?.Key)
                && _localFeatureToggles.AreLogsAttachedToCustomerSupportEmail;
    }

    private async Task<ConsumerSupportCapabilityData> GetCapabilityDataAsync()
    {
        // Matches on the runtime type of the client result; only a retrieved result carries a DTO,
        // so every other branch passes null.
        switch (await _oneAppCapabilityClient.GetCapabilityData())
        {
            case CapabilityRetrieved<OneAppCapabilityDto> capabilityRetrievedData:
                return new ConsumerSupportCapabilityData(OperationResult.Success,
                    capabilityRetrievedData.CapabilityDto);

            case InternetNotAvailable:
                _appLogger.Warning("Internet not available.", nameof(GetCapabilityDataAsync));
                return new ConsumerSupportCapabilityData(OperationResult.NoInternet, null);

            // An unavailable service and an unknown result both map to ServiceNotAvailable, while
            // only missing connectivity maps to NoInternet.
            case ServiceNotAvailable:
                _appLogger.Warning("OneAppCapability not available.", nameof(GetCapabilityDataAsync));
                return new ConsumerSupportCapabilityData(OperationResult.ServiceNotAvailable, null);

            // Any other result type is reported as an unavailable service rather than thrown.
            default:
                _appLogger.Warning("Capability result not supported.", nameof(GetCapabilityDataAsync));
                return new ConsumerSupportCapabilityData(OperationResult.ServiceNotAvailable, null);
        }
    }

    /// <summary>
    /// Example: with underscore code "fr_BE" and region-free code "fr", an entry keyed "fr_BE"
    /// wins. If it is absent, "fr" is used. If both are absent, the "fallback" entry is used when
    /// enabled. A null dto gives null.
    /// </summary>
    private string? TryGetConsumerHappinessEmail(OneAppCapabilityDto? dto)
    {
        return
            // regioned cases (e.g. "en_AU", "fr_BE", ...)
            TryGetEmailForLanguageCode(dto, _localizer.LocaleLanguageCode.UnderscoreSeparated) ??
            // base language case (e.g. "en", "fr")
            TryGetEmailForLanguageCode(dto, _localizer.LocaleLanguageCode.NoRegion) ??
            TryGetFallbackEmail(dto);
    }

    private string? TryGetFallbackEmail(OneAppCapabilityDto? dto)
    {
        // With the local fallback toggle off, a locale that has no entry of its own gets no
        // address.
        if (!_localFeatureToggles.IsConsumerHappinessFallbackEnabled) return null;

        return TryGetEmailForLanguageCode(dto, "fallback");
    }

    private static string? TryGetEmailForLanguageCode(OneAppCapabilityDto? dto, string languageCode)
    {
        // Keys are compared with Equals, so for string keys the match is exact and case-sensitive.
        // The Value of the first matching entry is returned.
        return dto?.ConsumerEmails?.EmailAddress?.FirstOrDefault(x => x.Key.Equals(languageCode)).Value;
    }
}
