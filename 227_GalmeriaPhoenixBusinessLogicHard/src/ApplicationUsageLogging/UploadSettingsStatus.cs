/*
 * Defines three status values, Started, Completed and Failed, for a settings upload.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.ApplicationUsageLogging;

internal enum UploadSettingsStatus
{
    Started,
    Completed,
    Failed
}
