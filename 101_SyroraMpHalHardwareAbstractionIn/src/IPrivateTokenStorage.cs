/*
 * Stores one int token with a long timestamp per int serial number; the two Try methods report
 * success through their bool result.
 */
namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IPrivateTokenStorage
    {
        bool TryGetToken(int serialNumber, out int token, out long timestamp);

        void RemoveToken(int serialNumber);

        void AddToken(int serialNumber, int token, long timestamp);

        bool TryProlongToken(int serialNumber, long timestamp);
    }
}
