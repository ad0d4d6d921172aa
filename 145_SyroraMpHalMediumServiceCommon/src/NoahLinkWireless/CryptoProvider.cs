/*
 * Builds a hash by joining two data blocks and a key, in that order, and passing the result to
 * FIBSCompatibleMD5HashHelper.ComputeHash.
 */
using Syrora.MpHal.MediumService.Common.Bluetooth;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless;

public class CryptoProvider : ICrypto
{
    public byte[] CreateHash(byte[] key, byte[] block1, byte[] block2)
    {
        // The key goes last. With 16-byte inputs the buffer is 48 bytes, with block1 at offset 0,
        // block2 at 16 and the key at 32.
        byte[] combinedData = Combine3Buffers(block1, block2, key);
        return FIBSCompatibleMD5HashHelper.ComputeHash(combinedData);
    }

    private static byte[] Combine3Buffers(byte[] block1, byte[] block2, byte[] block3)
    {
        var combinedBuffer = new byte[block1.Length + block2.Length + block3.Length];
        Buffer.BlockCopy(block1, 0, combinedBuffer, 0, block1.Length);
        var offset = block1.Length;
        Buffer.BlockCopy(block2, 0, combinedBuffer, offset, block2.Length);
        offset += block2.Length;
        Buffer.BlockCopy(block3, 0, combinedBuffer, offset, block3.Length);
        return combinedBuffer;
    }
}
