/*
 * Names four firmware upgrade states, one of which allows a retry.
 */
namespace Galmeria.Phoenix.GenieViews.CommunicationMediumPreferences
{
    internal enum FirmwareUpgradeStatus
    {
        NotStarted,
        InProgress,
        CanRetry,
        Finished
    }
}
