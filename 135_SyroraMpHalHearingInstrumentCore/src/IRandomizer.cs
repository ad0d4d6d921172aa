namespace Syrora.MpHal.HearingInstrumentCore
{
    /// <summary>
    /// Interface for random number generator
    /// </summary>
    public interface IRandomizer
    {
        /// <summary>
        /// Gets a random 32-bit signed integer
        /// </summary>
        /// <returns>The random number</returns>
        int GenerateRandomNumber();

        /// <summary>
        /// Gets a random 32-bit signed integer from within the range between 0 and a specified value.
        /// </summary>
        /// <param name="max">Max value where number range ends</param>
        /// <returns>The random number within the range of 0 (inclusive) and max</returns>
        int GenerateRandomNumber(int max);

        /// <summary>
        /// Gets a random 32-bit signed integer from within the range supplied by the parameters "min" and "max"
        /// </summary>
        /// <param name="min">Lower bound of range (inclusive)</param>
        /// <param name="max">Higher bound of range (inclusive)</param>
        /// <returns>The random number</returns>
        int GenerateRandomNumber(int min, int max);

        /// <summary>
        /// Get an array of specified size filled with cryptographically random bytes.
        /// </summary>
        /// <param name="size">The size of the array to create.</param>
        /// <returns>Array filled with n bytes</returns>
        byte[] GetRandomBytes(int size);

        /// <summary>
        /// Fills an array with random numbers
        /// </summary>
        /// <param name="input">The array to fill with random numbers</param>
        /// <returns>The array filled with random numbers</returns>
        byte[] FillWithRandomBytes(byte[] input);
    }
}
