/*
 * Supplies the public key for encrypting log packages, or an empty string.
 */
namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public interface IEncryptionKeyProvider
{
    public Task<string> GetPublicEncryptionKey();
}
