/*
 * Enriches crash reports once at startup, and only when crash log upload is enabled. It first sets
 * the crash reporter's user id from the anonymous installation id. It then waits for the first
 * activated session state and, if every instrument is activated, stores the left and right
 * correlation ids as custom values. Each value is written in its own try block, so a failing call
 * is logged and the rest still run. Dispose ends the pending activation wait.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring;

public sealed partial class CrashAttributesConfigurationService : IAppStartService, IDisposable
{
    /// <summary>
    /// Custom-value keys, one per side, under which a selected instrument's correlation id is
    /// recorded.
    /// </summary>
    private const string LeftCorrelationIdKey = "left_correlation_id";
    private const string RightCorrelationIdKey = "right_correlation_id";
    private readonly IAppConfiguration appConfiguration;
    private readonly ISessionStateTracker sessionStateTracker;
    private readonly ICrashlyticsWrapper crashlytics;
    private readonly IAppLogger<CrashAttributesConfigurationService> appLogger;
    /// <summary>
    /// Subscription to the first activation; it stays null when upload is disabled, because Start
    /// then returns early.
    /// </summary>
    private IDisposable? _subscription;

    public CrashAttributesConfigurationService(
        IAppConfiguration appConfiguration,
        ISessionStateTracker sessionStateTracker,
        ICrashlyticsWrapper crashlytics,
        IAppLogger<CrashAttributesConfigurationService> appLogger)
    {
        this.appConfiguration = appConfiguration;
        this.sessionStateTracker = sessionStateTracker;
        this.crashlytics = crashlytics;
        this.appLogger = appLogger;
    }

    public void Start()
    {
        // With upload disabled, no user id or correlation id is set and no subscription is
        // created.
        if (!appConfiguration.UploadCrashLogs)
        {
            return;
        }

        EnhanceFirebaseCrashLog();
    }

    private void EnhanceFirebaseCrashLog()
    {
        SetUserId();

        // FirstAsync comes before Where, so only the first ActivatedStatus is examined. If not all
        // instruments are activated at that point, the chain completes without setting ids, and
        // later activations are ignored.
        _subscription = sessionStateTracker.WhenStatusChangesTo<ActivatedStatus>()
            .FirstAsync()
            .Where(s => s.AllInstrumentsActivated())
            .Do(SetCorrelationIds)
            .Subscribe();
    }

    private void SetUserId()
    {
        try
        {
            // Any exception, whether from reading the id or from the crash reporter, is logged and
            // does not stop the subscription setup that follows.
            var anonymousInstallId = appConfiguration.AnonymousApplicationInstallationId.ToString();
            crashlytics.SetUserId(anonymousInstallId);
        }
        catch (Exception ex)
        {
            appLogger.Error(ex, "Failed to set userID for crash reports.");
        }
    }

    private void SetCorrelationIds(ISessionState state)
    {
        // A missing side or a null id skips only that side. For example, with only a right
        // instrument, only right_correlation_id is set.
        if (state.SelectedHearingInstruments.Left?.CorrelationId is { } leftCorrelationId)
        {
            SetSingleCorrelationId(LeftCorrelationIdKey, leftCorrelationId);
        }

        if (state.SelectedHearingInstruments.Right?.CorrelationId is { } rightCorrelationId)
        {
            SetSingleCorrelationId(RightCorrelationIdKey, rightCorrelationId);
        }
    }

    private void SetSingleCorrelationId(string key, Guid correlationId)
    {
        try
        {
            crashlytics.SetCustomValue(key, correlationId.ToString());
        }
        catch (Exception ex)
        {
            appLogger.Error(ex, "Failed to set correlation id for crash reports.");
        }
    }

    public void Dispose()
    {
        // Clearing the field makes a second Dispose call do nothing.
        _subscription?.Dispose();
        _subscription = null;
    }
}
