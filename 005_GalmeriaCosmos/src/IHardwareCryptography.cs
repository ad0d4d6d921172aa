/*
 * Generate produces a response from a key index and two challenges, and Compare checks a given
 * server response against those same inputs.
 */
namespace Galmeria.Cosmos
{
    public interface IHardwareCryptography
    {
        byte[] Generate(byte keyIndex, byte[] clientChallenge, byte[] serverChallenge);
        bool Compare(byte keyIndex, byte[] clientChallenge, byte[] serverChallenge, byte[] serverResponse);
    }
}
