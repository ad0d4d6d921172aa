/*
 * Whether a frequency event came at app launch or after a change.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Troubleshooting.Models;

public enum NotificationFrequencyOfRepetitiveDisconnectionsTriggerSource
{
    AppLaunched,
    StateChanged,
}
