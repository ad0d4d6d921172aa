/*
 * Contract for logging a privacy notice acknowledgement. The call returns a Task that callers can
 * await.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.LogPoints.Contracts;

public interface IPrivacyNoticeEventLogger
{
    Task LogPrivacyEventAcknowledgedEvent(bool isRestored);
}
