using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     This interface is a Utility helper for reading GATT services (eliminates 1000+ service calls)
    /// </summary>
    public interface IGattServiceUtility
    {
        /// <summary>
        ///     Reads all chars from all services
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port"></param>
        /// <returns>GATT service response</returns>
        Task<GattMediumResponse?> ReadGattCharacteristicsAsync(string connectionId, string port);

        /// <summary>
        ///     Reads all service uids on a connected gap device (filters out unknown uids)
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port"></param>
        /// <returns>GATT services response</returns>
        Task<GattServicesMediumResponse?> GetGattServiceUidsAsync(string connectionId, string port);
    }
}
