/*
 * Read-only settings: a base URI, a reader secret, client identity strings, and configuration
 * branch and update-level strings.
 */
namespace Syrora.MpConfig.Core
{
    public interface IPcsConfigurationProvider
    {
        System.Uri BaseUrl { get; }
        string ReaderSecret { get; }
        string ClientId { get; }
        string ClientVersion { get; }
        string ConfigurationBranchTag { get; }
        string ConfigurationUpdateLevel { get; }
        
    }
}
