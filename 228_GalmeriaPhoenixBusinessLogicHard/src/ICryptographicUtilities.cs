namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Cryptography utilities interface. Simply wraps HearingInternal.HalUtility DLL to extend the Phoenix call chain given it is performed on MFDService server.
    /// </summary>
    public interface ICryptographicUtilities
    {
        /// <summary>
        /// Generates random values
        /// </summary>
        /// <param name="numberOfBytes">Number of randow bytes.</param>
        /// <returns>Buffer which contains just read random value from system random generator.</returns>
        byte[] GenerateRandomValues(int numberOfBytes);
    }
}
