using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
/// Manage writing image session for a connected hearing instrument.
/// </summary>
public interface IWriteImageManager
{
    /// <summary>
    /// Occurs when a write image error occurs.
    /// </summary>
    event EventHandler<WriteImageErrorEventArgs> WriteImageError;

    /// <summary>
    /// Occurs when the write image status has changed.
    /// </summary>
    event EventHandler<WriteImageStatusChangedEventArgs> WriteImageStatusChanged;

    /// <summary>
    /// Occurs when the write image progress has changed.
    /// </summary>
    event EventHandler<WriteImageProgressChangedEventArgs> WriteImageProgressChanged;

    /// <summary>
    /// Writes the image to a connected hearing instrument
    /// using the provided write image package
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="package">The write image package.</param>
    Task WriteImageAsync(string sessionId, string port, UpdatePackage package);

    /// <summary>
    /// Writes the image to a connected hearing instrument
    /// using the provided write image package
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="package">The write image package.</param>
    Task WriteImageAsync(string sessionId, string port, DfiPackage package);
}
