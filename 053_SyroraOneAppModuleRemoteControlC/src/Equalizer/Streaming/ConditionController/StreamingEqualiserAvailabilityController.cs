/*
 * Decides whether the streaming equaliser is available for a program and logs the reason at each
 * exit. An active Auracast stream on any side makes it available at once. Otherwise it needs
 * support in the streaming equalizer manager and a program that is not a tinnitus program, and
 * then platform rules apply. Off Android these rules pass. On Android at least one streaming path
 * must be possible: a ConnectClip program in the list or a streaming-capable program, LE Audio, or
 * the path checked by IsAshaStreamingSupported.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
// using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.HearingInstrumentLocalStates;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming.ConditionController;

internal sealed class StreamingEqualiserAvailabilityController : IStreamingEqualiserAvailabilityController
{
    private IDeviceInfo _deviceInfo;
    private IProgramManager _programManager;
    private IHearingInstrumentsStateTracker _hearingInstrumentsStateTracker;
    private ISessionStateTracker _sessionStateTracker;
    private IStreamingEqualizerManager _streamingEqualizerManager;
    private ILeAudioStreamingManager _leAudioStreamingManager;
    private ILeAudioFeatureDetector _leAudioFeatureDetector;
    private IAppLogger<StreamingEqualiserAvailabilityController> _logger;

    public StreamingEqualiserAvailabilityController(
        IDeviceInfo deviceInfo,
        IProgramManager programManager,
        IHearingInstrumentsStateTracker hearingInstrumentsStateTracker,
        ISessionStateTracker sessionStateTracker,
        IStreamingEqualizerManager streamingEqualizerManager,
        ILeAudioStreamingManager leAudioStreamingManager,
        ILeAudioFeatureDetector leAudioFeatureDetector,
        IAppLogger<StreamingEqualiserAvailabilityController> logger)
    {
        _deviceInfo = deviceInfo;
        _programManager = programManager;
        _hearingInstrumentsStateTracker = hearingInstrumentsStateTracker;
        _sessionStateTracker = sessionStateTracker;
        _streamingEqualizerManager = streamingEqualizerManager;
        _leAudioStreamingManager = leAudioStreamingManager;
        _leAudioFeatureDetector = leAudioFeatureDetector;
        _logger = logger;
    }

    public bool IsStreamingEqualizerAvailable(
        HearingAidProgram program, 
        StreamingDevicesState streamingDevicesState = null,
        GeneralStreamingState generalStreamingState = null)
    {
        // The Auracast check comes before the HAL support check, so an active Auracast stream
        // reports availability even when the manager says the equaliser is unsupported; a null
        // state skips this check.
        if (generalStreamingState is not null && generalStreamingState.IsAuracastStreamingActiveOnAnySide())
        {
            _logger.Debug("Available: Auracast synchronized");
            return true;
        }

        if (!_streamingEqualizerManager.IsSupported())
        {
            _logger.Debug("Not available: Not supported in HAL");
            return false;
        }

        // The program is dereferenced here, so every call that gets past the Auracast check needs
        // a non-null program.
        if (program.IsTinnitus)
        {
            _logger.Debug("Not available: Tinnitus program");
            return false;
        }

        return CanUseEqualiserOnPlatform(program, streamingDevicesState);
    }

    private bool CanUseEqualiserOnPlatform(HearingAidProgram program, StreamingDevicesState streamingDevicesState)
    {
        // Any platform other than Android returns true without checking the streaming paths.
        if (_deviceInfo.GetPlatform() != Platform.Android)
        {
            return true;
        }

        // True when any program in the current list has the ConnectClip category, independent of
        // the program passed in.
        var isEqualiserSupported = _programManager.CurrentProgramList.Any(p => p.ProgramCategory == ProgramCategory.ConnectClip);
        var isExternalStreaming = isEqualiserSupported || program.SupportsStreaming();
        var isLeAudioStreaming = IsLeAudioStreamingSupported(streamingDevicesState);
        var isAshaStreaming = IsAshaStreamingSupported();

        // Example: on Android with no ConnectClip program and a program without streaming support,
        // LE Audio supported by the manager with two-way audio available still gives true when
        // IsAshaStreamingSupported is false.
        var isAvailable = isExternalStreaming || isAshaStreaming || isLeAudioStreaming;

        _logger.Debug("Equalizer supported: {IsEqualiserSupported}. Connect clip paired: {IsConnectClipPaired}. Asha steaming suppoerted: {IsAshaStreaming}. LE Audio streaming supported: {IsLeAudioStreaming}. External streaming: {IsExternalStreaming}.", 
            new object[] { isAvailable, isEqualiserSupported, isAshaStreaming, isLeAudioStreaming, isExternalStreaming });

        return isAvailable;
    }

    private bool IsLeAudioStreamingSupported(StreamingDevicesState streamingDevicesState)
    {
        var isTwoWayAudioAvailable = _leAudioFeatureDetector.IsTwoWayAudioAvailable;
        // A null devices state or null entries count as no LE-capable device.
        var anyDeviceSupportLe = streamingDevicesState is not null && streamingDevicesState.Devices.Any(d => d is not null && d.IsLeSupported);
        
        var isLeAudioSupported = _leAudioStreamingManager.IsSupported();
        // Manager support is required, and then either two-way audio or one LE-capable device is
        // enough.
        return isLeAudioSupported && (isTwoWayAudioAvailable || anyDeviceSupportLe);
    }

    private bool IsAshaStreamingSupported()
    {
        var isSystemSupported = _hearingInstrumentsStateTracker.IsHiStreamingSupportedBySystem;
        // Requires both system streaming support and Darwin-or-higher instruments in the current
        // session state.
        var isInstrumentPaired = _sessionStateTracker.CurrentState.HasDarwinOrHigherInstruments();
        
        return isSystemSupported && isInstrumentPaired;
    }
}
