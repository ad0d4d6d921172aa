/*
 * Decrypts and encrypts payloads with AES in CBC mode and PKCS7 padding, each payload laid out as
 * a 16-byte IV followed by ciphertext. The working Key is unwrapped from a Base64 constant using
 * an embedded resource, which supplies both the wrapping key and, from its first 16 bytes, the
 * wrapping IV. All three lazy static fields are filled on first use and then shared by every
 * instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Decrypts Base64 encrypted byte arrays using AES.
/// </summary>
public class Decrypter : IDecrypter
{
    private static byte[] encryptionKey;
    private static byte[] EncryptionKey => encryptionKey ??= GetEncryptionKey();

    private static byte[] GetEncryptionKey()
    {
        var stream = typeof(Decrypter).Assembly
            .GetManifestResourceStream("Syrora.MpConfig.Core.Implementation.ConfigurationBackendService.Key.bin");
        using var br = new BinaryReader(stream);
        return br.ReadBytes((int) stream.Length);
    }

    private static byte[] key;
    private static byte[] Key => key ??= GetKey();

    /// <summary>
    /// Unwraps the working key by decrypting the Base64 constant with EncryptionKey and IV in
    /// Aes.Create's default CBC mode with PKCS7 padding.
    /// </summary>
    private static byte[] GetKey()
    {
        using var aes = Aes.Create();
        aes.Key = EncryptionKey;
        aes.IV = IV;

        using var ms = new MemoryStream();
        var stream = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write);
        const string encryptedKey = "<encrypted-key-base64>";
        var bytes = Convert.FromBase64String(encryptedKey);
        stream.Write(bytes, 0, bytes.Length);
        // FlushFinalBlock processes the last block and strips its padding; without it ms would
        // lack the tail of the key.
        stream.FlushFinalBlock();
        return ms.ToArray();
    }

    private static byte[] iv;
    private static byte[] IV => iv ??= GetIV();

    private static byte[] GetIV()
    {
        // Copies the first 16 bytes, the AES block size; a resource shorter than 16 bytes makes
        // this indexing throw.
        var iv = new byte[16];
        for (var i = 0; i < 16; i++)
        {
            iv[i] = EncryptionKey[i];
        }

        return iv;
    }

    /// <summary>
    /// Consumes the IV prefix from the caller's stream, then decrypts the remainder into a new
    /// MemoryStream rewound to 0, which the caller must dispose.
    /// </summary>
    public Stream Decrypt(Stream encrypted)
    {
        using var aes = Aes.Create();
        aes.Padding = PaddingMode.PKCS7;

        aes.Mode = CipherMode.CBC;

        // Read IV
        var iv = new byte[16];
        var ivReadBytes = encrypted.Read(iv, 0, iv.Length);
        if (ivReadBytes != iv.Length)
        {
            var errorMessage = $"The IV read from the stream ({ivReadBytes} bytes) is different from the expected ({iv.Length} bytes)";
            throw new InvalidOperationException(errorMessage);
        }

        using var decryptor = aes.CreateDecryptor(Key, iv);
        using var readStream = new CryptoStream(encrypted, decryptor, CryptoStreamMode.Read);

        var ms = new MemoryStream();
        readStream.CopyTo(ms);
        ms.Position = 0;
        return ms;
    }
    public byte[] Decrypt(byte[] encrypted)
    {
        using var aes = Aes.Create();
        aes.Padding = PaddingMode.PKCS7;
        aes.Mode = CipherMode.CBC;

        using var sreader = new MemoryStream(encrypted);

        // Read IV
        var iv = new byte[16];
        // An array shorter than 16 bytes fails here with InvalidOperationException rather than
        // inside the cipher.
        var ivReadBytes = sreader.Read(iv, 0, iv.Length);
        if (ivReadBytes != iv.Length)
        {
            var errorMessage = $"The IV read from the stream ({ivReadBytes} bytes) is different from the expected ({iv.Length} bytes)";
            throw new InvalidOperationException(errorMessage);
        }

        using var decryptor = aes.CreateDecryptor(Key, iv);
        using var readStream = new CryptoStream(sreader, decryptor, CryptoStreamMode.Read);
        using var ms = new MemoryStream();
        readStream.CopyTo(ms);
        return ms.ToArray();
    }
    public byte[] Encrypt(byte[] plain)
    {
        using var aes = Aes.Create();
        aes.Padding = PaddingMode.PKCS7;

        aes.Mode = CipherMode.CBC;
        // A fresh random IV per call makes repeated encryptions of the same input differ; Decrypt
        // reads it back from the first 16 bytes.
        aes.GenerateIV();
        aes.Key = Key;

        using var encryptor = aes.CreateEncryptor();
        using var ms = new MemoryStream();

        // Write IV
        ms.Write(aes.IV, 0, aes.IV.Length);
        
        // Write encrypted data
        using (var writeStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        {
            // PKCS7 pads to whole 16-byte blocks, so a 20-byte input gives 32 bytes of ciphertext,
            // 48 in all with the IV.
            writeStream.Write(plain, 0, plain.Length);
            writeStream.FlushFinalBlock();
        }

        return ms.ToArray();
    }
}
