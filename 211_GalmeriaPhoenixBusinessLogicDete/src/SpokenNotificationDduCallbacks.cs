using System.Collections.Concurrent;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
///     The SpokenNotificationDduCallbacks class handles the callbacks from the DeviceDataUpdateManager when spoken notification update is done.
/// </summary>
[Export(typeof(SpokenNotificationDduCallbacks), IsSingleton = false)]
internal sealed class SpokenNotificationDduCallbacks : IDeviceDataUpdateCallbacks, ILoggable
{
    private readonly string mediumSessionId;
    /// <summary>
    /// Keys are the ports passed at construction; true means that port's update has not yet
    /// reported Completed or Failed.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool> isUpdating;
    /// <summary>
    /// Completed with a null result once every tracked port has finished, whether it succeeded or
    /// failed.
    /// </summary>
    private readonly TaskCompletionSource<object?> taskCompletionSource;
    private readonly IDeviceDataUpdateManagerCallbacksCleaner deviceDataUpdateManagerCallbacksCleaner;

    /// <inheritdoc />
    public ILogging Logging { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="SpokenNotificationDduCallbacks" /> class.
    /// </summary>
    /// <param name="mediumSessionId"> Session ID of the medium.</param>
    /// <param name="ports">Array of ports that are updated</param>
    /// <param name="taskCompletionSource"> Task completion source to wait until the DDU is completed.</param>
    /// <param name="deviceDataUpdateManagerCallbacksCleaner"> Instance of DeviceDataUpdateManagerCallbacksCleaner for cleaning up after DDU.</param>
    /// <param name="logging"> Logging service.</param>
    [ImportingConstructor]
    public SpokenNotificationDduCallbacks(string mediumSessionId, string[] ports, TaskCompletionSource<object?> taskCompletionSource, IDeviceDataUpdateManagerCallbacksCleaner deviceDataUpdateManagerCallbacksCleaner, [Instance(IsOptional = true)] ILogging<SpokenNotificationDduCallbacks>? logging = null)
    {
        this.mediumSessionId = mediumSessionId;
        this.taskCompletionSource = taskCompletionSource;
        isUpdating = new();
        // Duplicate ports collapse to one entry. With an empty array nothing is tracked, so every
        // callback is ignored and the completion source is never set here.
        foreach (string port in ports)
        {
            isUpdating[port] = true;
        }

        this.deviceDataUpdateManagerCallbacksCleaner = deviceDataUpdateManagerCallbacksCleaner;
        Logging = logging;
    }

    /// <inheritdoc />
    public void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage)
    {
        // Callbacks for other medium sessions or for untracked ports are ignored, so a shared
        // callback registration can't log errors that belong to another update.
        if (mediumSessionId != this.mediumSessionId || !isUpdating.ContainsKey(port))
        {
            return;
        }

        this.Log().Error($"Error updating spoken notification language pack: ID: {mediumSessionId}, PORT: {port}, ERROR: {errorId}, MESSAGE: {infoMessage}");
    }

    /// <inheritdoc />
    public void UpdateStatusChanged(string mediumSessionId, string port, DeviceDataUpdateStatus status)
    {
        // Same filter as UpdateError. Events for another session or port never change the
        // completion state.
        if (mediumSessionId != this.mediumSessionId || !this.isUpdating.ContainsKey(port))
        {
            return;
        }

        // Failed counts as finished as well, so one failed port can't keep the waiting task
        // pending forever. The failure itself is only visible through UpdateError logging.
        if (status is DeviceDataUpdateStatus.Completed or DeviceDataUpdateStatus.Failed)
        {
            this.isUpdating[port] = false;
            // The task completes only when the last tracked port finishes. For example, with ports
            // A and B, A completing leaves B true, and B failing then completes the task.
            if (this.isUpdating.Values.All(isUpdating => !isUpdating))
            {
                // TrySetResult is used because a late or repeated terminal status after completion
                // must not throw.
                this.taskCompletionSource.TrySetResult(null);
                // Unregistering happens after completion, so no further callbacks for this medium
                // session reach this instance.
                this.deviceDataUpdateManagerCallbacksCleaner.UnregisterCallbacks(this.mediumSessionId);
            }
        }
    }

    /// <summary>
    /// Factory implementation used to create the class with dependency injection.
    /// </summary>
    /// <param name="mediumSessionId"> Session ID of the medium.</param>
    /// <param name="ports">Array of ports that are updated</param>
    /// <param name="taskCompletionSource"> Task completion source to wait until the DDU is completed.</param>
    [ImportingFactory]
    public delegate SpokenNotificationDduCallbacks Factory(string mediumSessionId, string[] ports, TaskCompletionSource<object?> taskCompletionSource);
}
