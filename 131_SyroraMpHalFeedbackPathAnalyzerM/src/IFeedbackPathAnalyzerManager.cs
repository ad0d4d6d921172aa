using System.ServiceModel;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager;

/// <summary>
/// Defines the service interface for the measurement task.
/// </summary>
[ServiceContract]
public interface IFeedbackPathAnalyzerManager
{
    /// <summary>
    /// Occurs when feedback path status was changed.
    /// </summary>
    event EventHandler<FeedbackPathStatusChangedEventArgs> FeedbackPathStatusChanged;

    /// <summary>
    /// Occurs when feedback path was measured.
    /// </summary>
    event EventHandler<FeedbackPathMeasuredEventArgs> FeedbackPathMeasured;

    /// <summary>
    /// Starts the session.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="settings">The analyzer settings, one per device.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    [OperationContract]
    Task StartAsync(string sessionId, AnalyzerSettings[] settings);

    /// <summary>
    /// Stops the session.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    [OperationContract]
    Task StopAsync(string sessionId);

    /// <summary>
    /// Gets the background noise level.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">Port to be queried.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    [OperationContract]
    Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port);

    /// <summary>
    /// Gets the feedback risk indication.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="ports">The ports to be queried.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    [OperationContract]
    Task<Dictionary<string, string>> GetFeedbackRiskIndicationAsync(string sessionId, params string[] ports);
}
