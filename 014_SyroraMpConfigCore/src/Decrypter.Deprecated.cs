/*
 * Decrypts AES-CBC data with PKCS7 padding, using a key and IV that are derived lazily and cached
 * in static fields shared by all instances. The raw key comes from an embedded resource in the
 * assembly of Decrypter, and its first 16 bytes form the IV. Together they decrypt the Base64
 * constant DeprecatedKeyValue into the working key. Both stream and byte-array inputs are
 * accepted, while Encrypt always throws.
 */
namespace Syrora.MpConfig.Core;

using System;
using System.IO;
using System.Security.Cryptography;

public class DecrypterDeprecated : IDecrypter
{
    private const string DeprecatedKeyValue = "ENCRYPTED_KEY_PLACEHOLDER";

    private static byte[] encryptionKey;
    private static byte[] key;
    private static byte[] iv;

    /// <summary>
    /// Loaded on first access and reused afterwards. Key and IV both depend on it, so the resource
    /// is read before either can be built.
    /// </summary>
    private static byte[] EncryptionKey => encryptionKey ?? (encryptionKey = GetEncryptionKey());

    private static byte[] GetEncryptionKey()
    {
        var stream = typeof(Decrypter)
            .Assembly
            .GetManifestResourceStream("Syrora.MpConfig.Core.Implementation.ConfigurationBackendService.Key.bin");

        using (var binaryReader = new BinaryReader(stream))
        {
            return binaryReader.ReadBytes((int)stream.Length);
        }
    }

    private static byte[] Key => key ?? (key = GetKey());

    private static byte[] GetKey()
    {
        using (var aes = Aes.Create())
        {
            // Aes.Create defaults to CBC with PKCS7 padding, matching the settings Decrypt sets
            // explicitly.
            aes.Key = EncryptionKey;
            aes.IV = IV;
            using (var destinationStream = new MemoryStream())
            {
                var cryptoStream = new CryptoStream(destinationStream, aes.CreateDecryptor(), CryptoStreamMode.Write);
                var source = Convert.FromBase64String(DeprecatedKeyValue);
                cryptoStream.Write(source, 0, source.Length);
                // FlushFinalBlock processes and strips the padded last block before the buffer is
                // read.
                cryptoStream.FlushFinalBlock();
                return destinationStream.ToArray();
            }
        }
    }

    private static byte[] IV => iv ?? (iv = GetIV());

    private static byte[] GetIV()
    {
        var result = new byte[16];

        // Requires EncryptionKey to hold at least 16 bytes; a shorter resource makes the indexer
        // throw.
        for (int i = 0; i < 16; i++)
        {
            result[i] = EncryptionKey[i];
        }

        return result;
    }

    public Stream Decrypt(Stream encrypted)
    {
        using Aes aesAlg = Aes.Create();

        aesAlg.Padding = PaddingMode.PKCS7;
        aesAlg.Mode = CipherMode.CBC;

        using var decryptor = aesAlg.CreateDecryptor(Key, IV);
        using var cryptoStream = new CryptoStream(encrypted, decryptor, CryptoStreamMode.Read);

        // encrypted is disposed, we need to return a new stream
        var resultStream = new MemoryStream();

        cryptoStream.CopyTo(resultStream);

        // Rewinding lets the caller read the plaintext from the start instead of from the end,
        // where CopyTo left the position.
        resultStream.Position = 0;

        return resultStream;
    }


    /// <summary>
    /// Decrypt a byte array.
    /// </summary>
    /// <param name="encrypted">The encrypted byte aray.</param>
    /// <returns>The decrypted byte array.</returns>
    public byte[] Decrypt(byte[] encrypted)
    {
        using Aes aesAlg = Aes.Create();
        aesAlg.Padding = PaddingMode.PKCS7;
        aesAlg.Mode = CipherMode.CBC;

        using var decryptor = aesAlg.CreateDecryptor(Key, IV);
        using var cryptosStream = new MemoryStream();
        using (var cryptoStream = new CryptoStream(cryptosStream, decryptor, CryptoStreamMode.Write))
        {
            cryptoStream.Write(encrypted, 0, encrypted.Length);
            // Without FlushFinalBlock the final block would stay buffered and ToArray would miss
            // it. Invalid padding surfaces here as a CryptographicException.
            cryptoStream.FlushFinalBlock();
            return cryptosStream.ToArray();
        }
    }

    public byte[] Encrypt(byte[] plain)
    {
        throw new NotSupportedException("Encryption using deprecated encryption is not supported");
    }
}
