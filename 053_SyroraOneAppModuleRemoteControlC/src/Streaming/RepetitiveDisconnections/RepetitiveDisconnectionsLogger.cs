/*
 * Watches for repeated disconnections during active streaming and reacts to each one by writing a
 * debug log, recording an event with the disconnection timestamps and showing a local
 * notification. Start opens the subscription and Dispose closes it.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections;

internal sealed class RepetitiveDisconnectionsLogger : IAppReadyService
{
	private readonly IRepetitiveDisconnectionsSubscriber _repetitiveDisconnectionsSubscriber;
	private readonly IAppLogger<RepetitiveDisconnectionsLogger> _appLogger;
	private readonly IRemoteControlEventLogger _remoteControlEventLogger;
	private readonly ILocalNotificationService _localNotificationService;
	/// <summary>
	/// Stays null until Start runs, so the null-conditional call in Dispose makes disposing before
	/// Start a no-op.
	/// </summary>
	private IDisposable? _subscription;

	public RepetitiveDisconnectionsLogger(IRepetitiveDisconnectionsSubscriber repetitiveDisconnectionsSubscriber, IAppLogger<RepetitiveDisconnectionsLogger> appLogger, IRemoteControlEventLogger remoteControlEventLogger, ILocalNotificationService localNotificationService)
	{
		_repetitiveDisconnectionsSubscriber = repetitiveDisconnectionsSubscriber;
		_appLogger = appLogger;
		_remoteControlEventLogger = remoteControlEventLogger;
		_localNotificationService = localNotificationService;
	}

	public void Start()
	{
		// The handle is kept so that Dispose can end the subscription.
		_subscription = Run();
	}

	public void Dispose()
	{
		_subscription?.Dispose();
	}

	/// <summary>
	/// The filter checks for null first, so IsAnyStreamingActiveOnAnySide is called only on an
	/// existing state. A missing merged state counts as not streaming.
	/// </summary>
	private IDisposable Run()
		=> _repetitiveDisconnectionsSubscriber.Subscribe(
			streamingStateMergedModels => streamingStateMergedModels.ruleMergedState is not null && streamingStateMergedModels.ruleMergedState.IsAnyStreamingActiveOnAnySide(),
			OnRepetitiveDisconnectionDetected
		);

	/// <summary>
	/// The calls are synchronous, so the handler returns an already completed task.
	/// </summary>
	private Task OnRepetitiveDisconnectionDetected(List<DateTimeOffset> disconnections)
	{
		_appLogger.Debug("Detected repetitive disconnections while streaming event has been sent.");

		// Receives the disconnection timestamps exactly as the subscriber delivered them.
		_remoteControlEventLogger.LogRepetitiveDisconnectionEvent(disconnections);

		_localNotificationService.DisplayNotification(new RepetitiveDisconnectionsNotificationModel());

		return Task.CompletedTask;
	}
}
