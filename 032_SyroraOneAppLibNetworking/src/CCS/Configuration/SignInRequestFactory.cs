/*
 * Builds the request for the sign-in path, which the identity capability provider uses. Its
 * application and CCS fields match the default factory, and so does the language, the locale in
 * underscore-separated form. The country, however, is the device country provider's ISO alpha-2
 * code rather than the user's localization setting. The device country is looked up on every
 * CreateRequest call and is not cached here.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal sealed class SignInRequestFactory : ISignInRequestFactory, ICcsRequestFactory
{
    private readonly IAppConfiguration _configuration;
    private readonly IDeviceCountryProvider _deviceCountryProvider;
    private readonly ILocalizer _localizer;

    public SignInRequestFactory(
        IAppConfiguration configuration,
        ILocalizer localizer,
        IDeviceCountryProvider deviceCountryProvider)
    {
        _configuration = configuration;
        _localizer = localizer;
        _deviceCountryProvider = deviceCountryProvider;
    }

    public CapabilityRequestDto CreateRequest()
    {
        return new CapabilityRequestDto(
            _configuration.ApplicationType,
            _configuration.ApplicationVersion.ToString(),
            _configuration.ApplicationVersion.BuildId.ToString(),
            _configuration.ApplicationBrand,
            _configuration.CcsModule,
            _configuration.CcsConfigurationId,
            _configuration.CcsSystem,
            _localizer.LocaleLanguageCode.UnderscoreSeparated,
            _deviceCountryProvider.GetDeviceCountryCode().CodeIsoAlpha2);
    }
}
