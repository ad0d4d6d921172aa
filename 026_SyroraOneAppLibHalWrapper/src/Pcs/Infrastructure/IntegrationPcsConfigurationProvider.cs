/*
 * Supplies PCS connection settings. The base URL and reader secret come from the capability
 * downloader, fetched lazily on first access. Client id, version, branch tag and update level are
 * read from app configuration once, in the constructor. The branch tag and update level are filled
 * only when development configuration is enabled; otherwise they are empty strings.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.MpConfig.Core;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Ccs;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;

internal sealed class IntegrationPcsConfigurationProvider : IPcsConfigurationProvider
{
    private readonly Lazy<string> _baseUrl;
    private readonly Lazy<string> _clientSecret;

    private readonly string _clientId;
    private readonly string _clientVersion;
    private readonly string _branchTag;
    private readonly string _updateLevel;

    public IntegrationPcsConfigurationProvider(IAppConfiguration appConfiguration, IPcsCapabilityDownloader pcsCapabilityDownloader)
    {
        // Each Lazy runs its factory at most once, using Lazy's default thread-safe mode, so the
        // downloader is not called until BaseUrl or ReaderSecret is first read; a factory
        // exception is cached and rethrown on later reads.
        _baseUrl = new Lazy<string>(() => 
            pcsCapabilityDownloader.GetData().Url);
        _clientSecret = new Lazy<string>(() => 
            pcsCapabilityDownloader.GetData().Secret);
        
        _clientId = appConfiguration.PcsClientId;
        _clientVersion = appConfiguration.PcsConfigurationVersion;
        _branchTag = appConfiguration.PcsUseDevelopmentConfiguration ? appConfiguration.PcsBranchTag : string.Empty;
        // Example: client id "app", version "2" and release number "5" give the update level
        // "app.2-5".
        _updateLevel = appConfiguration.PcsUseDevelopmentConfiguration ? ParseUpdateLevel(_clientId, _clientVersion, appConfiguration.PcsReleaseNumber) : string.Empty;
    }
   
    /// <summary>
    /// A new Uri is built on every read, and it throws if the downloaded URL is not a valid
    /// absolute URI.
    /// </summary>
    public Uri BaseUrl => new(_baseUrl.Value);
    public string ReaderSecret => _clientSecret.Value;
    public string ClientId => _clientId;
    public string ClientVersion => _clientVersion;
    public string ConfigurationBranchTag => _branchTag;
    public string ConfigurationUpdateLevel => _updateLevel;
    
    private static string ParseUpdateLevel(string clientId, string clientVersion, string releaseNumber)
    {
        // Null parts format as empty text, so a null release number with the values above gives
        // "app.2-".
        var updateLevel = $"{clientId}.{clientVersion}-{releaseNumber}";
        return updateLevel;
    }
}
