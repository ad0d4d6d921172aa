using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport.VideoInstructions;

/// <summary>
/// Defines the <see cref="VideoInstructionsFacade" />
/// </summary>
public sealed class VideoInstructionsFacade : IVideoInstructionsFacade
{
    private readonly IAppLogger<VideoInstructionsFacade> _logger;
    private readonly ICapabilityClient<OneAppCapabilityDto> _capabilityClient;
    private readonly IBrowser _browser;
    private readonly INetworkStateProvider _networkStateProvider;
    private readonly ILocalizer _localizer;

    /// <summary>
    /// Initializes a new instance of the <see cref="VideoInstructionsFacade"/> class.
    /// </summary>
    /// <param name="logger">The <see cref="IAppLogger{VideoInstructionsFacade}"/>.</param>
    /// <param name="capabilityClient">The <see cref="ICapabilityClient{OneAppCapabilityDto}"/>.</param>
    /// <param name="browser">The <see cref="IBrowser"/>.</param>
    /// <param name="networkStateProvider">The <see cref="INetworkStateProvider"/>.</param>
    /// <param name="localizer">The <see cref="ILocalizer"/>.</param>
    public VideoInstructionsFacade(
        IAppLogger<VideoInstructionsFacade> logger,
        ICapabilityClient<OneAppCapabilityDto> capabilityClient,
        IBrowser browser,
        INetworkStateProvider networkStateProvider,
        ILocalizer localizer)
    {
        _logger = logger;
        _capabilityClient = capabilityClient;
        _browser = browser;
        _networkStateProvider = networkStateProvider;
        _localizer = localizer;
    }

    /// <summary>
    /// The CheckIfVideoInstructionsAreAvailable.
    /// </summary>
    /// <returns>The <see cref="Task"/> containing the <see cref="bool"/>.</returns>
    public async Task<bool> CheckIfVideoInstructionsAreAvailable()
    {
        var videoInstructionsDto = await GetVideoInstructionsAsync();
        return videoInstructionsDto?.Link is not null;
    }

    /// <summary>
    /// The CheckIfLabelIsAvailable.
    /// </summary>
    /// <returns>The <see cref="Task"/> containing the <see cref="string"/>.</returns>
    public async Task<string?> CheckIfLabelIsAvailable()
    {
        var videoInstructionsDto = await GetVideoInstructionsAsync();
        return videoInstructionsDto?.Label ?? _localizer.GetString("HelpAndSupport_VideoTutorial");
    }

    /// <summary>
    /// The Open.
    /// </summary>
    /// <param name="onNoInternet">The <see cref="Func{Task}"/>.</param>
    /// <param name="onServiceNotAvailable">The <see cref="Func{Task}"/>.</param>
    /// <param name="onSuccess">The <see cref="Func{Task}?"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task Open(Func<Task> onNoInternet, Func<Task> onServiceNotAvailable, Func<Task>? onSuccess = null)
    {
        // The capability is fetched again on every Open instead of reusing the value read at
        // construction time, so a link that appears or disappears after the screen loads is
        // honoured.
        var videoInstructionsDto = await GetVideoInstructionsAsync();

        // A missing link, whether from a failed fetch or no entry for the UI language, goes to the
        // service-unavailable callback, not the no-internet one.
        if (videoInstructionsDto?.Link is null)
        {
            await onServiceNotAvailable.Invoke();
            return;
        }

        var result = await OpenInBrowserAsync(videoInstructionsDto.Link);
        {
            // A NoInternet result triggers the no-internet callback and a Success the optional
            // success callback; a browser that reports false is ignored here.
            if (result == OperationResult.NoInternet)
                await onNoInternet.Invoke();
            else if (result == OperationResult.Success && onSuccess != null)
                await onSuccess.Invoke();
        }
    }

    private async Task<OperationResult> OpenInBrowserAsync(string link)
    {
        // Connectivity is checked before the browser is called, so when offline the result is
        // Failed and the browser is never asked to open the link.
        if (!_networkStateProvider.IsInternetReachable)
            return OperationResult.NoInternet;

        var browserResult = await _browser.OpenAsync(link);

        // A false result from the browser maps to UnmappedResponse, which Open does not treat as
        // no internet.
        return browserResult
            ? OperationResult.Success
            : OperationResult.BrowserOpenError;
    }

    /// <summary>
    /// The GetVideoInstructionsAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/> containing the <see cref="VideoInstructionsDto"/>.</returns>
    private async Task<VideoInstructionsDto?> GetVideoInstructionsAsync()
    {
        _logger.LogOperationStarted();
        // Every public method on this class calls this, so one screen load triggers two capability
        // requests.
        var capability = await _capabilityClient.GetCapabilityData();

        switch (capability)
        {
            case CapabilityRetrieved<OneAppCapabilityDto> retrieved:
                _logger.LogOperationSucceeded("Successfully downloaded video instructions capability.");

                // Only the language part of the UI culture is used as the key, so for example
                // "de-AT" and "de-DE" both look up "de".
                var languageCode = _localizer.UiLanguageCode.Language;

                // Comparing with == true treats a null links section, a null video map, or a
                // missing language entry the same as a failed lookup.
                if (retrieved.CapabilityDto.HelpAndSupportLinks?.VideoInstructions?.TryGetValue(
                        languageCode,
                        out var val) == true)
                {
                    return val;
                }

                // A successful download with no entry for the current language falls through to
                // the failure log below, so that log also covers this case.
                break;
        }

        _logger.LogOperationFailed("Failed to download video instructions capability.");
        return null;
    }
}
