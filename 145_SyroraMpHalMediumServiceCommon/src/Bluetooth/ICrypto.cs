/*
 * Computes a hash from a key and two byte blocks.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface ICrypto
	{
		byte[] CreateHash(byte[] key, byte[] block1, byte[] block2);
	}
}
