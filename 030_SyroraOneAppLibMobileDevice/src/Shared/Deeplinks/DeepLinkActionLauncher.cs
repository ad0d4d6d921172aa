/*
 * Dispatches a deep link parameter to the first registered action that accepts it. A link can run
 * at once or be parked in the deferred registry and run later by LaunchDeferredActionAsync. Both
 * paths are skipped while an uninterruptible process runs, and both log a click for
 * notification-id parameters. They then try the actions in order and clear the deferred registry
 * on success; when no action accepts, a warning is logged.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;

internal sealed class DeepLinkActionLauncher : IDeepLinkActionLauncher
{
    #region Construction

    public DeepLinkActionLauncher(
        IEnumerable<IDeepLinkAction> deepLinksActions,
        IDeferredDeepLinksRegistry deferredDeepLinksRegistry,
        IUninterruptibleProcessController uninterruptibleProcessController,
        IAppLogger<DeepLinkActionLauncher> logger,
        INotificationEventLogger notificationEventLogger)
    {
        _deepLinksActionList = deepLinksActions;
        _deferredDeepLinksRegistry = deferredDeepLinksRegistry;
        _uninterruptibleProcessController = uninterruptibleProcessController;
        _logger = logger;
        _notificationEventLogger = notificationEventLogger;
    }

    #endregion Construction

    #region Public Methods

    public void RegisterDeferredAction(DeepLinkParameter parameter)
    {
        _deferredDeepLinksRegistry.RegisterDeferred(parameter);
    }

    public async Task LaunchDeferredActionAsync()
    {
        // The null-forgiving access is covered by HasAnyDeepLink, which checks the same property
        // for null.
        if (_deferredDeepLinksRegistry.HasAnyDeepLink)
        {
            await ImplLaunchActionAsync(_deferredDeepLinksRegistry.RegisteredParameter!);
        }
    }

    public async Task LaunchActionAsync(DeepLinkParameter parameter)
    {
        await ImplLaunchActionAsync(parameter);
    }

    #endregion Public Methods

    #region Private Methods

    private async Task ImplLaunchActionAsync(DeepLinkParameter parameter)
    {
        // Returning here leaves a deferred link registered, so a later LaunchDeferredActionAsync
        // can still run it; an immediate link is not run.
        if (_uninterruptibleProcessController.AnyProcessRunning)
        {
            return;
        }

        if (parameter is NotificationIdDeepLinkParameter notificationIdDeepLinkParameter)
        {
            // The click is logged before matching, so it counts even when no action handles the
            // link.
            _notificationEventLogger.LogSystemNotificationClickedEvent(notificationIdDeepLinkParameter.LoggingType);
        }

        var deepLinkExecuted = await TryExecuteFirstMatchingDeepLink(parameter);

        if (deepLinkExecuted)
        {
            // Clears the deferred slot after any successful run, including an immediate one, so a
            // pending deferred link is discarded as well.
            _deferredDeepLinksRegistry.MarkDeepLinkHandled();
            return;
        }

        _logger.Warning(
            "Couldn't find matching deep link action for: param type: {parameterType}, executionType - {parameterExecutionType}",
            new object[] { parameter.GetType(), parameter.ExecutionType });
    }

    /// <summary>
    /// Stops at the first action that reports success, so the order of the injected sequence
    /// decides precedence; an empty sequence returns false.
    /// </summary>
    private async Task<bool> TryExecuteFirstMatchingDeepLink(DeepLinkParameter parameter)
    {
        foreach (var action in _deepLinksActionList)
        {
            var executed = await action.ExecuteIfApplicable(parameter);
            if (executed)
            {
                return true;
            }
        }

        return false;
    }

    #endregion Private Methods

    #region Local Data

    private IEnumerable<IDeepLinkAction> _deepLinksActionList;
    private IDeferredDeepLinksRegistry _deferredDeepLinksRegistry;
    private IUninterruptibleProcessController _uninterruptibleProcessController;
    private IAppLogger<DeepLinkActionLauncher> _logger;
    private INotificationEventLogger _notificationEventLogger;

    #endregion Local Data
}
