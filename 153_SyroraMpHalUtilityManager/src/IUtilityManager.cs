/*
 * Declares asynchronous operations on a device that is addressed by a session id and a port. They
 * cover demonstrations, mute states, bonding management and battery queries.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace Syrora.MpHal.UtilityManager;

[ServiceContract]
public interface IUtilityManager
{
    Task StartBeepsDemonstrationAsync(string sessionId, string port, string indicatorName);
    Task StopBeepsDemonstrationAsync(string sessionId, string port);
    Task StartVisualIndicatorDemonstration(string sessionId, string port, string indicatorName);
    Task StopVisualIndicatorDemonstration(string sessionId, string port);
    /// <summary>
    /// Under WCF, only the members marked OperationContract become service operations, so the
    /// unmarked ones are not callable through the service.
    /// </summary>
    [OperationContract]
    Task SetMuteStateAsync(string sessionId, string port, bool mute);
    [OperationContract]
    Task SetTinnitusMuteStateAsync(string sessionId, string port, bool mute);
    
    Task<BondingList> GetBondingListAsync(string sessionId, string port);
    Task DeleteBondingAsync(string sessionId, string port, int bondingIndex);
    /// <summary>
    /// Its result is the object that RestoreBondingListAsync takes back.
    /// </summary>
    Task<BondingPreservationInformation> BackupBondingListAsync(string sessionId, string port);
    Task<bool> RestoreBondingListAsync(string sessionId, string port, BondingPreservationInformation preservationInformation);

    [OperationContract]
    Task<bool> IsTinnitusMutedAsync(string sessionId, string port);
    Task<int> GetBatteryLevelAsync(string sessionId, string port);
    Task<BatteryLifspan> GetBatteryLifespanAsync(string sessionId, string port);
    /// <summary>
    /// This call returns a string.
    /// </summary>
    Task<string> ResetBatteryLifespanAsync(string sessionId, string port);
}
