namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState;

/// <summary>
/// The pulic contract for the upload state.
/// </summary>
public interface IRemoteAssistanceUploadState
{
    /// <summary>
    /// Gets a value indicating if upload can be executed.
    /// </summary>
    bool CanExecuteUpload { get; }
     
    /// <summary>
    /// Gets a value indicating if upload is in progress.
    /// </summary>
    bool IsUploadInProgress { get; }

   /// <summary>
   /// Gets a value indicating if changing program is possible after concluding an upload action.
   /// </summary>
    bool CanChangePrograms { get; } 

    /// <summary>
    /// Asks for a settings upload and reports whether it was accepted, dismissed, or not needed.
    /// </summary>
    UploadRequestStatus RequestSettingsUpload();
}

/// <summary>
/// The possible upload status values.
/// </summary>
public enum UploadRequestStatus
{
    /// <summary>
    /// No explicit values, so Accepted is the default value of this enum.
    /// </summary>
    Accepted,
    Dismissed,
    NotNeeded,
    Confirmed = Accepted,
    Canceled = Dismissed,
    Waiting = 3
}
