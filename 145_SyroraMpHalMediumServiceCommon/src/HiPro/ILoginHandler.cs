/*
 * Login returns success as a bool, MediumVersionInfo holds version text as key-value pairs, and
 * MessageHandle is a native handle.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface ILoginHandler
{
    bool DoForcedLogout();
    bool Login(CancellationToken cancellationToken, ConnectionTypes requiredConnectionType,string serialNumber);
    IDictionary<string, string> MediumVersionInfo { get; }
    nint MessageHandle { get; }
}
