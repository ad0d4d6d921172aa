namespace Syrora.MpHal.DeviceUpdateManager.WriteImage;

/// <summary>  
/// Interface representing an event callback handler for write image operations.  
/// </summary>  
public interface IWriteImageEventCallbackHandler
{
    /// <summary>  
    /// Event that is triggered when an error occurs during a write image operation.  
    /// </summary>  
    event EventHandler<WriteImageErrorEventArgs>? WriteImageErrorEventHandler;

    /// <summary>  
    /// Event that is triggered when the status of a write image operation changes.  
    /// </summary>  
    event EventHandler<WriteImageStatusChangedEventArgs>? WriteImageStatusChangedEventHandler;

    /// <summary>  
    /// Event that is triggered when the progress of a write image operation changes.  
    /// </summary>  
    event EventHandler<WriteImageProgressChangedEventArgs>? WriteImageProgressChangedEventHandler;

    /// <summary>  
    /// Handles the error that occurs during a write image operation.  
    /// </summary>  
    /// <param name="sessionId">The session ID associated with the write image operation.</param>  
    /// <param name="port">The port associated with the write image operation.</param>  
    /// <param name="errorId">The error ID associated with the write image operation.</param>  
    /// <param name="infoMessage">The informational message associated with the write image operation.</param>  
    void WriteImageError(string? sessionId, string port, string errorId, string infoMessage);

    /// <summary>  
    /// Handles the status change of a write image operation.  
    /// </summary>  
    /// <param name="sessionId">The session ID associated with the write image operation.</param>  
    /// <param name="port">The port associated with the write image operation.</param>  
    /// <param name="status">The updated status of the write image operation.</param>  
    void WriteImageStatusChanged(string? sessionId, string port, UpdateStatus status);

    /// <summary>  
    /// Handles the progress change of a write image operation.  
    /// </summary>  
    /// <param name="sessionId">The session ID associated with the write image operation.</param>  
    /// <param name="port">The port associated with the write image operation.</param>  
    /// <param name="progress">The updated progress of the write image operation.</param>  
    void WriteImageProgressChanged(string? sessionId, string port, int progress);
}
