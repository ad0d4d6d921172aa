/*
 * Settings for repetitive disconnection notifications: Activated, Reduced and Deactivated.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Troubleshooting.Models;

public enum RepetitiveDisconnectionsNotificationFrequency
{
    Activated,
    Reduced,
    Deactivated,
}
