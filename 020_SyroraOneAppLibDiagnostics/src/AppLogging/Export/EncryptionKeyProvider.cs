/*
 * Reads the public key used to encrypt exported log packages from the capability data returned by
 * the injected client.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed class EncryptionKeyProvider : IEncryptionKeyProvider
{
    private readonly ICapabilityClient<OneAppCapabilityDto> _oneAppCapabilityClient;

    public EncryptionKeyProvider(ICapabilityClient<OneAppCapabilityDto> oneAppCapabilityClient)
    {
        _oneAppCapabilityClient = oneAppCapabilityClient;
    }

    public async Task<string> GetPublicEncryptionKey()
    {
        var capability = await _oneAppCapabilityClient.GetCapabilityData();
        // Any result other than a retrieved capability, such as a failed fetch, yields an empty
        // string and not an exception.
        if (capability is CapabilityRetrieved<OneAppCapabilityDto> retrieved)
        {
            // Each null link in the chain (no consumer emails section, no key object or no key)
            // also falls back to an empty string.
            return retrieved.CapabilityDto.ConsumerEmails?.EncryptionPublicKey?.Key ?? string.Empty;
        }
        return string.Empty;
    }
}
