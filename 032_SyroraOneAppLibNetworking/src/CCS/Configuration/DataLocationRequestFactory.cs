/*
 * Builds the data-location request from app configuration and the localizer, reading every value
 * anew on each call. It sends the locale's region-less language form and an empty user country.
 * The decorator may later replace that language with a tag the server reports as supported.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal sealed class DataLocationRequestFactory : IDataLocationRequestFactory, ICcsRequestFactory
{
    private readonly IAppConfiguration _configuration;
    private readonly ILocalizer _localizer;

    public DataLocationRequestFactory(
        IAppConfiguration configuration,
        ILocalizer localizer)
    {
        _configuration = configuration;
        _localizer = localizer;
    }

    public CapabilityRequestDto CreateRequest() => new(
        _configuration.ApplicationType,
        _configuration.ApplicationVersion.ToString(),
        _configuration.ApplicationVersion.BuildId.ToString(),
        _configuration.ApplicationBrand,
        _configuration.CcsModule,
        _configuration.CcsConfigurationId,
        _configuration.CcsSystem,
        _localizer.LocaleLanguageCode.NoRegion,
        string.Empty);
}
