/*
 * Downloads the PCS capability and caches its base URL and client secret for later calls.
 * EnsureDataDownloaded must report true before GetData is called, because GetData throws while
 * either value is missing.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Ccs;

internal sealed class PcsCapabilityDownloader : IPcsCapabilityDownloader
{
    private readonly ICapabilityClient<PcsCapabilityDto> _pcsCapabilityClient;
    private readonly IAppLogger<PcsCapabilityDownloader> _logger;

    private string? _baseUrl;
    private string? _clientSecret;

    public PcsCapabilityDownloader(ICapabilityClient<PcsCapabilityDto> pcsCapabilityClient, IAppLogger<PcsCapabilityDownloader> logger)
    {
        _pcsCapabilityClient = pcsCapabilityClient;
        _logger = logger;
    }

    public async Task<bool> EnsureDataDownloaded()
    {
        // A download is attempted on every call while either value is null, so a failed or partial
        // result does not stick. Once both values are set, no further request is made.
        if (_baseUrl == null || _clientSecret == null)
        {
            var pcsCapability = await DownloadPcsCapabilityAsync();
            // Both values are overwritten together from one download, so a capability that lacks
            // one of them leaves the pair incomplete and triggers another download next time.
            _baseUrl = pcsCapability?.BaseUrl;
            _clientSecret = pcsCapability?.ClientSecret;
        }

        return _baseUrl != null && _clientSecret != null;
    }

    public (string Url, string Secret) GetData()
    {
        if (_baseUrl == null || _clientSecret == null)
        {
            throw new InvalidOperationException("Ensure data is initialized before accessing it!");
        }

        return (_baseUrl, _clientSecret);
    }

    private async Task<PcsCapabilityDto?> DownloadPcsCapabilityAsync()
    {
        _logger.LogOperationStarted();
        var capabilityResult = await _pcsCapabilityClient.GetCapabilityData();
        
        // Any result other than a retrieved capability is logged as a failure and mapped to null.
        if(capabilityResult is CapabilityRetrieved<PcsCapabilityDto> capability)
        {
            _logger.LogOperationSucceeded("Successfully downloaded PCS capability");
            return capability.CapabilityDto;
        }

        _logger.LogOperationFailed("Could not download PCS capability");
        return null;
    }
}
