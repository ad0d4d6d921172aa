/*
 * Encrypts a text with a public key and returns it as a string.
 */
namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public interface IRsaEncrypt
{
    string EncryptBytes(string textToEncrypt, string publicKeyString);
}
