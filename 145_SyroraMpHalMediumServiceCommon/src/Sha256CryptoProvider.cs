using Syrora.MpHal.MediumService.Common.Bluetooth;
using System.Security.Cryptography;

namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// Crypto provider class. Its responsibility is to create the hash.
    /// </summary>
    public class Sha256CryptoProvider : ICrypto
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
            // The digest covers block1, then block2, then key, in that order; the blocks are
            // hashed whole, whatever their length.
            using (var inputSha256 = SHA256.Create())
            {
                // The output copy buffer is as long as the longer block.
                var inputToHash = new byte[System.Math.Max(block1.Length, block2.Length)];
                _ = inputSha256.TransformBlock(block1, 0, block1.Length, inputToHash, 0);
                _ = inputSha256.TransformBlock(block2, 0, block2.Length, inputToHash, 0);
                // Hash is only readable after this final call; an empty key still completes the
                // digest.
                _ = inputSha256.TransformFinalBlock(key, 0, key.Length);
                var hash = inputSha256.Hash;
                return hash;
            }
        }

    }
}
