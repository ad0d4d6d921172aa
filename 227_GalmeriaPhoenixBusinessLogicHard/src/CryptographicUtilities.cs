/*
 * Returns a new array of the requested length, filled by the platform's cryptographic random
 * number generator. A count of zero gives an empty array, and a negative count throws.
 */
using System.Security.Cryptography;

using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export(typeof(ICryptographicUtilities))]
    public sealed class CryptographicUtilities : ICryptographicUtilities
    {
        public byte[] GenerateRandomValues(int numberOfBytes)
        {
            RandomNumberGenerator random = RandomNumberGenerator.Create();
            var randomValues = new byte[numberOfBytes];
            random.GetBytes(randomValues);
            return randomValues;
        }
    }
}
