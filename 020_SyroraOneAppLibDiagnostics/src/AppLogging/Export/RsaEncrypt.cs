/*
 * Encrypts a short text, such as a zip password, with an RSA public key given as its Base64
 * modulus and returns the Base64 ciphertext. Parsing or encryption errors give an empty string,
 * which callers treat as failure.
 */
using System.Security.Cryptography;
using System.Text;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed class RsaEncrypt : IRsaEncrypt
{
    private const int KeySize = 2048;
    /// <summary>
    /// The caller's string is inserted as the modulus and the exponent is fixed, so only the
    /// modulus comes from outside.
    /// </summary>
    private const string PublicKeyXmlFormat = "<RSAKeyValue><Modulus>{0}</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
    
    public string EncryptBytes(string textToEncrypt, string publicKeyString)
    {
        var dataBytes = Encoding.UTF8.GetBytes(textToEncrypt);
        
        using (var provider = new RSACryptoServiceProvider(KeySize))
        {
            try
            {
                provider.FromXmlString(string.Format(PublicKeyXmlFormat, publicKeyString));
                // Passing true selects OAEP padding; the input must be short enough to fit in one
                // RSA block.
                var encryptedBytes = provider.Encrypt(dataBytes, true);
                var encrypted = Convert.ToBase64String(encryptedBytes);

                return encrypted;
            }
            catch (Exception ex) when (ex is CryptographicException or FormatException)
            {
                return string.Empty;
            }
            finally 
            {
                // Turning off persistence keeps the provider's key out of the machine's key
                // container store once it is disposed.
                provider.PersistKeyInCsp = false;
            }
        }
    }
}
