using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
    /// <summary>
    /// Static support class for the encryption and decryption of the local configuration file.
    /// </summary>
    public static class EncryptionDecryption
    {
        // The below key and consequential IV exist to ensure that local configuration files cannot
        // be manually edited. They don't, in any way, represent "a secret" since they are too easily extracted 
        // from the assembly, but the is sufficient for our purpose here. 
        private static byte[] encryptionKey;
        /// <summary>
        /// Loaded once from the embedded resource and then cached for the process. The IV is also
        /// taken from these same bytes.
        /// </summary>
        private static byte[] EncryptionKey
        {
            get
            {
                if (encryptionKey == null)
                {
                    var keyStream = typeof(EncryptionDecryption).Assembly.GetManifestResourceStream("Galmeria.Phoenix.Configuration.PortfolioConfiguration.Key.bin");

                    using var reader = new BinaryReader(keyStream);

                    encryptionKey = reader.ReadBytes((int)keyStream.Length);
                }

                return encryptionKey;
            }
        }

        /// <summary>
        /// The file key is not the embedded bytes. It is the fixed base64 value below, decrypted
        /// with the embedded key and IV, and it is recomputed on every access.
        /// </summary>
        private static byte[] Key
        {
            get
            {
                using var aes = Aes.Create();
                aes.Key = EncryptionKey;
                aes.IV = IV;
                using var transform = aes.CreateDecryptor();
                using var stream1 = new MemoryStream();
                using var cryptoStream = new CryptoStream(stream1, transform, CryptoStreamMode.Write);
                var vector = Convert.FromBase64String("QftHWr5E2zBlgbQoqVO1yWet+t5hJIL+tvweP9b1yrM=");
                cryptoStream.Write(vector, 0, vector.Length);
                // FlushFinalBlock processes the last block and strips its padding. Without it the
                // returned array would lack the final block.
                cryptoStream.FlushFinalBlock();
                return stream1.ToArray();
            }
        }

        /// <summary>
        /// The embedded key must be at least 16 bytes long. A new array is built on each call, so
        /// the cached key bytes are never handed out.
        /// </summary>
        private static byte[] IV
        {
            get
            {
                // Same bytes as for the key, but just the first 16 bytes to act as initialization vector
                var iv = new byte[16];
                for (var counter = 0; counter < 16; ++counter)
                {
                    iv[counter] = EncryptionKey[counter];
                }
                return iv;
            }
        }

        /// <summary>
        /// Encrypts the provided xml and saves it to a file.
        /// </summary>
        /// <param name="xml">Xml to encrypt.</param>
        /// <param name="fileName">File to save the encrypted xml in.</param>
        public static void Encrypt(XElement xml, string fileName)
        {
            using var aes = Aes.Create();
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            // Key and IV are fixed, so the same XML always produces identical file bytes.
            using var transform = aes.CreateEncryptor(Key, IV);
            // File.Create truncates any existing file first. A failure part-way through leaves a
            // partial file, which later fails to decrypt and is moved aside by the loader.
            using var stream = File.Create(fileName);
            using var cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Write);
            xml.Save(cryptoStream);
        }

        /// <summary>
        /// Decrypts the provided file.
        /// </summary>
        /// <param name="fileName">File to decrypt.</param>
        public static XElement Decrypt(string fileName)
        {
            using var aes = Aes.Create();
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            using var transform = aes.CreateDecryptor(Key, IV);
            using var stream = File.OpenRead(fileName);
            using var cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
            // A wrong key or a truncated file throws, either while removing padding or while
            // parsing the XML.
            return XElement.Load(cryptoStream);
        }
    }
}
