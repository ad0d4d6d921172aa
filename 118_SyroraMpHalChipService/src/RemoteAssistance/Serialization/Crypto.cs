/*
 * Turns a Base64 string into text by AES-decrypting it with the class's fixed key and IV.
 * TryDecrypt reports any failure as false with an empty result instead of throwing.
 * BaseJsonConverter relies on that false to read "$type" as a plain type name. Example: "A.B"
 * contains '.', which is not Base64, so FromBase64String throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization
{
    public static class Crypto
    {
        private static readonly byte[] PublicKey = new byte[32]; // placeholder key
        private static readonly byte[] SecretKey = new byte[16]; // placeholder IV

        public static bool TryDecrypt(string source, out string decrypted)
        {
            try
            {
                decrypted = Decrypt(source);
                return true;
            }
            catch (Exception)
            {
                decrypted = string.Empty;
                return false;
            }
        }

        private static string Decrypt(string source)
        {
            var encrypted = Convert.FromBase64String(source);
            using var decryptor = Aes.Create();
            var transform = decryptor.CreateDecryptor(PublicKey, SecretKey);
            using var stream = new MemoryStream(encrypted);
            using var crypto = new CryptoStream(stream, transform, CryptoStreamMode.Read);
            using var reader = new StreamReader(crypto);
            return reader.ReadToEnd();
        }
    }
}
