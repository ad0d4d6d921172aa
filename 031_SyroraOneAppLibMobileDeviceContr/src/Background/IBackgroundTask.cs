namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Background;

/// <summary>
/// Represents some operation that can be run in background.
/// </summary>
public interface IBackgroundTask
{
    /// <summary>
    /// Gets the background task ID.
    /// </summary>
    BackgroundTaskId Id { get; }

    /// <summary>
    /// <c>true</c> if the background task may be executed.
    /// <c>false</c> if e.g. it has already been executed previously and
    /// its execution is a "one-time" procedure.
    /// </summary>
    bool ShouldBeExecuted { get; }

    /// <summary>
    /// Runs background task logic.
    /// </summary>
    Task Run();
}
