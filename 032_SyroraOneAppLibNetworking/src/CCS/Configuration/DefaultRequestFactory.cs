/*
 * Builds the request used by most capability providers here. The application, brand, CCS module,
 * configuration id and system come from app configuration. The language is the locale in
 * underscore-separated form, and the user country comes from the localization parameter provider.
 * Every value is read when CreateRequest runs, so locale or country changes appear in the next
 * request.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal sealed class DefaultRequestFactory : IDefaultRequestFactory, ICcsRequestFactory
{
    private readonly IUserLocalizationParameterProvider _userLocalizationParameterProvider;
    private readonly IAppConfiguration _configuration;
    private readonly ILocalizer _localizer;

    public DefaultRequestFactory(
        IAppConfiguration configuration,
        ILocalizer localizer,
        IUserLocalizationParameterProvider userLocalizationParameterProvider)
    {
        _configuration = configuration;
        _localizer = localizer;
        _userLocalizationParameterProvider = userLocalizationParameterProvider;
    }

    public CapabilityRequestDto CreateRequest() => new(
        _configuration.ApplicationType,
        _configuration.ApplicationVersion.ToString(),
        _configuration.ApplicationVersion.BuildId.ToString(),
        _configuration.ApplicationBrand,
        _configuration.CcsModule,
        _configuration.CcsConfigurationId,
        _configuration.CcsSystem,
        _localizer.LocaleLanguageCode.UnderscoreSeparated,
        _userLocalizationParameterProvider.UserCountry);
}
