/*
 * Contract for logging a change in the notification frequency for repetitive disconnections, and
 * whether the change came from app launch or a state change.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Troubleshooting.Models;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Troubleshooting;

public interface ITroubleshootingEventLogger
{
    void LogNotificationFrequencyOfRepetitiveDisconnectionsChanged(
        RepetitiveDisconnectionsNotificationFrequency frequency,
        NotificationFrequencyOfRepetitiveDisconnectionsTriggerSource triggerSource);
}
