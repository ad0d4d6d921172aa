/*
 * Kinds of connection issue on the patient or HCP side; None is the zero default.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance;

public enum ConnectionIssueType
{
    None,
    PatientOfflineUnstable,
    PatientOfflineDisconnected,
    HcpOfflineTryReconnect,
    HcpOfflineConnecting
}
