/*
 * Outcome of an upload state check: started, no changes, or changes detected.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState;

public enum RemoteAssistanceUploadStateCheckStatus
{
    Started,
    NoChanges,
    ChangesDetected
}
