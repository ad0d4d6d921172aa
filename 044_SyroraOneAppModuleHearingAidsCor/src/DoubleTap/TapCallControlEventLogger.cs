/*
 * Logs tap call control state events for every distinct value that the tap call control manager
 * reports. Start subscribes once, and each value passes through LogEvent, which skips logging
 * entirely when the feature is unsupported. Dispose ends the subscription.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;

namespace Syrora.OneApp.Module.HearingAids.Core.DoubleTap;

public sealed class TapCallControlEventLogger : IAppReadyService, IDisposable
{
    private readonly IHearingAidsEventLogger _hearingAidsEventLogger;
    private readonly ILeAudioFeatureDetector _leAudioFeatureDetector;
    private readonly ITapCallControlManager _tapCallControlManager;

    private IDisposable _subscription;

    public TapCallControlEventLogger(IHearingAidsEventLogger hearingAidsEventLogger, ILeAudioFeatureDetector leAudioFeatureDetector, ITapCallControlManager tapCallControlManager)
    {
        _hearingAidsEventLogger = hearingAidsEventLogger;
        _leAudioFeatureDetector = leAudioFeatureDetector;
        _tapCallControlManager = tapCallControlManager;
    }

    /// <summary>
    /// When the phone lacks two-way audio, two events are logged for one value: NotSupportedByPhone
    /// first, then the state derived from the hearing instruments.
    /// </summary>
    public async Task LogEvent(HiData<bool?> tapCallControlEnabled)
    {
        var isSupported = await _tapCallControlManager.GetIsSupportedAsync();
        if (!isSupported)
        {
            return;
        }

        var isTwoWayAudioAvailable = _leAudioFeatureDetector.IsTwoWayAudioAvailable;
        if (!isTwoWayAudioAvailable)
        {
            _hearingAidsEventLogger.LogTapCallControlStateEvent(isTwoWayAudioAvailable, TapCallControlState.NotSupportedByPhone);
        }

        // Builds a fresh HiData from the left and right values before converting them, and the
        // converted state is logged together with the phone's two-way audio flag.
        var doubleTapEnabled = new HiData<bool?>(tapCallControlEnabled.Left, tapCallControlEnabled.Right).ToTapCallControlState();
        _hearingAidsEventLogger.LogTapCallControlStateEvent(isTwoWayAudioAvailable, doubleTapEnabled);
    }

    public void Dispose() => _subscription?.Dispose();

    public void Start()
    {
        // The ??= keeps the first subscription when Start is called again, so events are not
        // logged twice.
        _subscription ??= _tapCallControlManager.TapCallEnabledStream
                                                .DistinctUntilChanged()
                                                .DoAsync(LogEvent)
                                                .Subscribe();
    }
}
