/*
 * Opens the app's store page, preferring a store link from the remote capability data and
 * otherwise launching the Android store app directly. One call to OpenStoreAppLink does the
 * capability fetch, chooses between the two paths and, on the native path, falls back to a browser
 * intent.
 */
using Android.Content;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Lib.Networking.ExternalLinks.WebLink;

public sealed class ApplicationStoreLinkFacade : IApplicationStoreLinkFacade
{
    private readonly ICapabilityClient<OneAppCapabilityDto> _oneAppCapabilityClient;
    private readonly IWebBrowser _webBrowser;
    private readonly ILocalizer _localizer;

    public ApplicationStoreLinkFacade(ICapabilityClient<OneAppCapabilityDto> oneAppCapabilityClient, IWebBrowser webBrowser, ILocalizer localizer)
    {
        _oneAppCapabilityClient = oneAppCapabilityClient;
        _webBrowser = webBrowser;
        _localizer = localizer;
    }

    private async Task<string> GetStoreLink()
    {
        OneAppCapabilityDto? capability = await GetCapabilityDataAsync();

        // A missing capability and a missing link both become an empty string, which sends
        // OpenStoreAppLink down the native store path.
        return capability?.StoreLink ?? string.Empty;
    }

    public async Task OpenStoreAppLink()
    {
        string storeLink = await GetStoreLink();

        if (string.IsNullOrEmpty(storeLink))
        {
            OpenAppInStore();
        }
        else
        {
            await _webBrowser.OpenLinkAsync(storeLink);
        }
    }

    private async Task<OneAppCapabilityDto?> GetCapabilityDataAsync()
    {
        CapabilityResult result = await _oneAppCapabilityClient.GetCapabilityData();
        // Only a successful retrieval yields data; no internet, an unavailable service and any
        // other result all map to null.
        switch (result)
        {
            case CapabilityRetrieved<OneAppCapabilityDto> capabilityRetrieved:
                return capabilityRetrieved.CapabilityDto;
            case InternetNotAvailable:
            case ServiceNotAvailable:
            default:
                return null;
        }
    }

    private void OpenAppInStore()
    {
        Context? context = Android.App.Application.Context;
        string? packageName = context.PackageName;

        try
        {
            // The intent is pinned to the Play Store package and uses the running app's package
            // name. NewTask is set because the activity is started from the application context
            // rather than from an activity.
            Intent appIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"market://details?id={packageName}"));
            appIntent.SetPackage("com.android.vending");
            appIntent.SetFlags(ActivityFlags.NewTask);

            context.StartActivity(appIntent);
        }
        catch (ActivityNotFoundException)
        {
            // Reached when no activity can handle the store intent, such as when the store app is
            // absent; the same package id then opens in a browser.
            Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"https://play.google.com/store/apps/details?id={packageName}"));
            browserIntent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(browserIntent);
        }
    }
}
