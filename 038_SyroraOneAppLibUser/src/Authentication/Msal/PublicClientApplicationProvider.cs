#if ANDROID
using Android.Content;
using Android.Content.PM;
using Android.Net;
#endif
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.User.Authentication.Identity;
using Syrora.OneApp.Lib.User.Authentication.Identity.CapabilityApi;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;

using Microsoft.Identity.Client;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Platform;

#if ANDROID
using Application = Android.App.Application;
#endif
namespace Syrora.OneApp.Lib.User.Authentication.Msal;

/// <summary>
/// Builds and caches one public client application per identity configuration version, and runs
/// token acquisition, account listing and cache removal through it.
/// </summary>
internal sealed class PublicClientApplicationProvider : IPublicClientApplicationProvider
{
    private readonly IIdentityConfigurationProvider _identityConfigurationProvider;
    private readonly Configuration.Contracts.Configuration.IAppConfiguration _appConfiguration;
    private readonly IPublicClientApplicationFactory _publicClientApplicationFactory;
    private readonly IAppLogger<PublicClientApplicationProvider> _logger;

    /// <summary>
    /// Starts as Guid.Empty; the null check on the cached client still forces the first build even
    /// if the configuration reports an empty version.
    /// </summary>
    private Guid _cachedConfigurationVersion;
    private IPublicClientApplication? _cachedPublicClientApplication;

    /// <summary>
    /// Any failure while querying the package manager counts as no support, which falls back to the
    /// embedded web view; off Android there is no custom-tab browser to query.
    /// </summary>
    private bool IsDefaultBrowserSupportingCustomTabFeature()
    {
#if ANDROID
        try
        {
            var context = Application.Context;
            var packageManager = context.PackageManager;
            if (packageManager == null) return false;

            // Any web address works here; it only serves to find which installed apps handle
            // links, so their packages can be probed for a custom-tab service.
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.sample-host.example"));
            var info = packageManager.QueryIntentActivities(intent, PackageInfoFlags.Activities);
            foreach (var resolveInfo in info)
            {
                var serviceIntent = new Intent();
                serviceIntent.SetAction("android.support.customtabs.action.CustomTabsService");
                serviceIntent.SetPackage(resolveInfo.ActivityInfo?.PackageName);

                // One handler that exposes the custom-tab service is enough to use the system
                // browser.
                if (packageManager.ResolveService(serviceIntent, PackageInfoFlags.Activities) != null) return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
#endif

        return false;
    }

    public PublicClientApplicationProvider(
        IIdentityConfigurationProvider identityConfigurationProvider,
        Configuration.Contracts.Configuration.IAppConfiguration appConfiguration,
        IPublicClientApplicationFactory publicClientApplicationFactory,
        IAppLogger<PublicClientApplicationProvider> logger)
    {
        _identityConfigurationProvider = identityConfigurationProvider;
        _appConfiguration = appConfiguration;
        _publicClientApplicationFactory = publicClientApplicationFactory;
        _logger = logger;
    }

    public async Task<OperationResult<IEnumerable<IAccount>>> GetAccountsAsync()
    {
        IEnumerable<IAccount>? accounts = null;

        var applicationResult = await GetPublicClientApplicationAsync();
        if (!applicationResult.IsSuccess)
            return OperationResult.FromFailedResult<IEnumerable<IAccount>>((OperationResult)applicationResult,
                Enumerable.Empty<IAccount>());

        var app = applicationResult.Value;
        if (app != null) accounts = await app.GetAccountsAsync();
        if (accounts == null)
            return OperationResult.Failed<IEnumerable<IAccount>>("Could not load accounts",
                Enumerable.Empty<IAccount>());

        return OperationResult.Success(accounts);
    }

    public Task<OperationResult<AuthToken?>> AcquireTokenInteractive(PolicyType policy,
        Dictionary<string, string> parameters)
    {
        return AcquireToken(async (pca, config) =>
        {
            var parameterBuilder = pca.AcquireTokenInteractive(config.Scopes);
            // Takes the first cached account as a sign-in hint; a failed lookup leaves it null,
            // and the account picker still shows because of the SelectAccount prompt.
            var account = await GetAccountsAsync()
                .ContinueWith(ant =>
                {
                    var accounts = ant.Result.Value;
                    return accounts == null ? null : accounts.FirstOrDefault();
                });
            return parameterBuilder
                 .WithAccount(account)
                 .WithPrompt(Prompt.SelectAccount)
                 .WithExtraQueryParameters(parameters)
                 .WithB2CAuthority(config.CreateAuthorityString(policy))
                 .WithParentActivityOrWindow(GetNativeWindow())
                 .WithUseEmbeddedWebView(ShouldUseEmbeddedWebView());
        });
    }

    public Task<OperationResult<AuthToken?>> AcquireTokenSilently(IAccount account, PolicyType policy,
        bool forceRefresh = false)
    {
        return AcquireToken(
            (pca, config) => Task.FromResult(pca
                .AcquireTokenSilent(config.Scopes, account)
                .WithB2CAuthority(config.CreateAuthorityString(policy))
                .WithForceRefresh(forceRefresh))
        );
    }

    /// <summary>
    /// Loads the client and the token settings before building the request, so a configuration
    /// failure returns a failed result instead of throwing. Exceptions from the builder delegate
    /// itself are not caught here.
    /// </summary>
    private async Task<OperationResult<AuthToken?>> AcquireToken<T>(
        Func<IPublicClientApplication, ITokenAcquisitionConfiguration, Task<T>> parameterBuilderFunction)
        where T : AbstractAcquireTokenParameterBuilder<T>
    {
        var publicClientApplication = await GetPublicClientApplicationAsync();
        if (!publicClientApplication.IsSuccess || publicClientApplication.Value == null)
            return OperationResult.Failed<AuthToken?>(publicClientApplication.ErrorMessage ??
                                                      "Could not load public client application");

        var configurationResult = await _identityConfigurationProvider.GetTokenAcquisitionConfigurationAsync();
        if (!configurationResult.IsSuccess)
            return OperationResult.FromFailedResult<AuthToken?>((OperationResult)configurationResult);

        var parameterBuilder =
            await parameterBuilderFunction.Invoke(publicClientApplication.Value, configurationResult.Value);

        try
        {
            var authenticationResult = await parameterBuilder.ExecuteAsync();
            // A result without an access token still succeeds, with a null token.
            return OperationResult.Success(ParseTokenFrom(authenticationResult));
        }
        catch (HttpRequestException e)
        {
            _logger.Warning(e, "Failed to acquire token due to network issue", "AcquireToken");
            return OperationResult.Failed<AuthToken?>("Failed to acquire token due to network issue");
        }
        catch (IOException e)
        {
            _logger.Warning(e,
                "Most likely unable to translate hostname to IP address by DNS. Connection with the internet could be present, but not working",
                "AcquireToken");
            return OperationResult.Failed<AuthToken?>("Most likely failed to acquire token due to DNS issue");
        }
        catch (MsalException e)
        {
            // MSAL errors are not logged but pass their error code on, so callers can tell cases
            // like user cancellation or interaction required apart.
            return OperationResult.Failed<AuthToken?>(e.Message, e.ErrorCode);
        }
        catch (Exception e)
        {
            _logger.Warning(e, "Failed to acquire auth token", "AcquireToken");
            return OperationResult.Failed<AuthToken?>(e.Message);
        }
    }

    public async Task<OperationResult> RemoveTokensFromCacheAsync(IAccount account)
    {
        var publicClientApplicationResult = await GetPublicClientApplicationAsync();
        if (publicClientApplicationResult is { IsSuccess: true })
        {
            var publicClientApplication = publicClientApplicationResult.Value;
            if (publicClientApplication != null)
            {
                await publicClientApplication.RemoveAsync(account);
                return OperationResult.Success();
            }
        }

        // Reached only on failure; a success with a null client returns that success result, so
        // callers should not treat a success here as proof of removal.
        return publicClientApplicationResult;
    }

    private static AuthToken? ParseTokenFrom(AuthenticationResult? authenticationResult)
    {
        var accessToken = authenticationResult?.AccessToken;
        if (accessToken == null) return null;
        return new AuthToken(accessToken);
    }

    private async Task<OperationResult<IPublicClientApplication>> GetPublicClientApplicationAsync()
    {
        var identityConfiguration =
            await _identityConfigurationProvider.GetIPublicClientApplicationConfigurationAsync();
        if (!identityConfiguration.IsSuccess)
            return OperationResult.FromFailedResult<IPublicClientApplication>((OperationResult)identityConfiguration);

        var cacheVersion = identityConfiguration.Value.CacheVersion;
        // The client is rebuilt when the remote configuration reports a new cache version, so a
        // change in tenant or client settings takes effect without restarting the app.
        if (cacheVersion != _cachedConfigurationVersion ||
            _cachedPublicClientApplication == null)
        {
            _cachedConfigurationVersion = cacheVersion;
            _cachedPublicClientApplication =
                _publicClientApplicationFactory.CreatePublicClientApplication(identityConfiguration.Value,
                    _appConfiguration.ApplicationBrand);
        }

        return OperationResult.Success(_cachedPublicClientApplication);
    }

    private object? GetNativeWindow()
    {
#if ANDROID
        return Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
#else
        return null;
#endif
    }

    private bool ShouldUseEmbeddedWebView()
    {
        return !IsDefaultBrowserSupportingCustomTabFeature();
    }
}
