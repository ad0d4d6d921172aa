using Syrora.MpHal.MediumService.Common.Bluetooth;
using System.Security.Cryptography;

namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// Crypto provider class. Its responsibility is to create the hash.
    /// </summary>
    public class CryptoProvider : ICrypto
    {
        /// <summary>
        /// Creates hash from specified blocks.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="block1">Block 1.</param>
        /// <param name="block2">Block 2.</param>
        /// <returns>Hash as byte[].</returns>
        public byte[] CreateHash(byte[] key, byte[] block1, byte[] block2)
        {
            // The digest covers block1, then block2, then key, each in that order; swapping any
            // two changes the hash.
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputToHash = new byte[key.Length];
                // Only key.Length bytes of each block are hashed, so block1 and block2 must be at
                // least as long as key or this throws.
                _ = md5.TransformBlock(block1, 0, key.Length, inputToHash, 0);
                _ = md5.TransformBlock(block2, 0, key.Length, inputToHash, 0);
                // The final block must come last; Hash is only readable after TransformFinalBlock.
                _ = md5.TransformFinalBlock(key, 0, key.Length);

                var hash = md5.Hash;
                return hash;
            }
        }
    }
}
