/*
 * Runs and tears down a remote assistance session as two reactive step pipelines. StartSession
 * builds one start chain per open session: it downloads capabilities and PCS data and obtains a
 * session id. It then connects to the cloud and negotiates the version in parallel, prepares
 * audio, opens channels, starts the remote HAL and begins status detection. Every caller gets that
 * same replayed chain until CloseSession runs. CloseSession signals the start chain through its
 * dispose subject, drops the cache, and runs a stop chain built on the same semaphore, retrying on
 * error and resetting the session id and chat when it ends.
 */
#nullable enable
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;

internal sealed class RemoteAssistanceSessionManager : IRemoteAssistanceSessionManager
{
    /// <summary>
    /// Handed to both the start and the close pipeline builders, so both are built around one lock
    /// with an initial and maximum count of 1.
    /// </summary>
    private readonly SemaphoreSlim _sessionPipelineSemaphore = new(1, 1);
    private readonly IGetSessionId _getSessionId;
    private readonly ISessionManager _sessionManager;
    private readonly IConnectToCloud _connectToCloud;
    private readonly INegotiateVersion _versionNegotiation;
    private readonly IStartRemoteHal _startRemoteHalCommand;
    private readonly IOpenChannels _openChannels;
    private readonly ICloseChannels _closeChannels;
    private readonly IStopRemoteHal _stopRemoteHalCommand;
    private readonly IDownloadCcsCapability _downloadCcsCapability;
    private readonly IPcsDownloadStep _downloadPcs;
    private readonly IDisconnectFromCloud _disconnectFromCloud;
    private readonly IInitializeVonage _initializeVonage;
    private readonly ICleanVonage _cleanVonage;
    private readonly IStartAudioFocusInterruption _startAudioFocusInterruption;
    private readonly IStopAudioFocusInterruption _stopAudioFocusInterruption;
    private readonly ITextChatMessenger _textChatMessenger;
    private readonly IStartPreparingAudioSettingsForVonage _startPreparingAudioSettingsForVonage;
    private readonly IStopPreparingAudioSettingsForVonage _stopPreparingAudioSettingsForVonage;
    private readonly IStartDetectingHiStatus _startDetectingHiStatus;
    private readonly INotifyUninterruptedProcessEnded _notifyUninterruptedProcessEnded;
    private readonly INotifyUninterruptedProcessStarted _notifyUninterruptedProcessStarted;

    /// <summary>
    /// Cached start chain. Non-null means a session start is running or done, and StartSession
    /// hands back this same instance instead of building another.
    /// </summary>
    private IObservable<OperationResult<SessionError, Unit>>? _sessionPipeline;

    /// <summary>
    /// Dispose signal shared by the start chain and both of its parallel branches; CloseSession
    /// pushes a value into it to stop them.
    /// </summary>
    private Subject<Unit>? _startSessionDisposeSubject;
    /// <summary>
    /// Subscription to the latest close chain, disposed before another close begins.
    /// </summary>
    private IDisposable? _closingSession;

    /// <summary>
    /// Written by the session-id step's onSuccess callback and read through lambdas by later steps,
    /// because it is still null when the chain is built. It is reset to null only when the close
    /// chain finishes.
    /// </summary>
    private RemoteSessionId? _openSessionId;
    /// <summary>
    /// Snapshot of the session mode taken when StartSession builds the chain, used both when
    /// starting and when stopping the remote HAL.
    /// </summary>
    private Lib.Hal.Session.Contracts.SessionMode.SessionMode? _sessionMode;


    public RemoteAssistanceSessionManager(
        IGetSessionId getSessionId,
        IConnectToCloud connectToCloud,
        INegotiateVersion versionNegotiation,
        IStartRemoteHal startRemoteHalCommand,
        IOpenChannels openChannels,
        ICloseChannels closeChannels,
        IStopRemoteHal stopRemoteHalCommand,
        IDownloadCcsCapability downloadCcsCapability,
        IDisconnectFromCloud disconnectFromCloud,
        IPcsDownloadStep downloadPcs,
        IInitializeVonage initializeVonage,
        ICleanVonage cleanVonage,
        IStartAudioFocusInterruption startAudioFocusInterruption,
        IStopAudioFocusInterruption stopAudioFocusInterruption,
        ITextChatMessenger textChatMessenger,
        IStartPreparingAudioSettingsForVonage startPreparingAudioSettingsForVonage,
        IStopPreparingAudioSettingsForVonage stopPreparingAudioSettingsForVonage,
        IStartDetectingHiStatus startDetectingHiStatus,
        INotifyUninterruptedProcessStarted notifyUninterruptedProcessStarted,
        INotifyUninterruptedProcessEnded notifyUninterruptedProcessEnded,
        ISessionManager sessionManager)
    {
        _getSessionId = getSessionId;
        _connectToCloud = connectToCloud;
        _versionNegotiation = versionNegotiation;
        _startRemoteHalCommand = startRemoteHalCommand;
        _openChannels = openChannels;
        _closeChannels = closeChannels;
        _stopRemoteHalCommand = stopRemoteHalCommand;
        _downloadCcsCapability = downloadCcsCapability;
        _disconnectFromCloud = disconnectFromCloud;
        _downloadPcs = downloadPcs;
        _initializeVonage = initializeVonage;
        _cleanVonage = cleanVonage;
        _startAudioFocusInterruption = startAudioFocusInterruption;
        _stopAudioFocusInterruption = stopAudioFocusInterruption;
        _textChatMessenger = textChatMessenger;
        _startPreparingAudioSettingsForVonage = startPreparingAudioSettingsForVonage;
        _stopPreparingAudioSettingsForVonage = stopPreparingAudioSettingsForVonage;
        _startDetectingHiStatus = startDetectingHiStatus;
        _notifyUninterruptedProcessEnded = notifyUninterruptedProcessEnded;
        _sessionManager = sessionManager;
        _notifyUninterruptedProcessStarted = notifyUninterruptedProcessStarted;
    }

    public IObservable<OperationResult<SessionError, Unit>> StartSession()
    {
        // A second call while a session is open returns the cached observable, so the steps are
        // not run again.
        if (_sessionPipeline is not null)
        {
            return _sessionPipeline;
        }

        _startSessionDisposeSubject?.OnNext(Unit.Default);
        _startSessionDisposeSubject = new Subject<Unit>();

        _sessionMode = _sessionManager.CurrentSessionMode;

        // Steps run in the listed order. The two branches inside AddParallelPipelines run side by
        // side and are both reduced to Unit so their results match. Replay(1).AutoConnect() starts
        // the chain on the first subscription and gives any later subscriber the last result, e.g.
        // a caller arriving after success gets that success without rerunning any step.
        _sessionPipeline = PipelineBuilder.Create(_sessionPipelineSemaphore, _startSessionDisposeSubject)
            .AddStep(_downloadCcsCapability)
            .AddStep(_notifyUninterruptedProcessStarted, _notifyUninterruptedProcessEnded)
            .AddStep(_downloadPcs)
            .AddStep(_getSessionId, onSuccess: sessionId => _openSessionId = sessionId)
            .AddParallelPipelines(
                PipelineBuilder.Create(_startSessionDisposeSubject)
                    .AddStep(_connectToCloud, () => _openSessionId!, _disconnectFromCloud, () => _openSessionId!)
                    .AddStep(_initializeVonage, _cleanVonage)
                    .IgnoreSuccess(),
                PipelineBuilder.Create(_startSessionDisposeSubject)
                    .AddStep(_versionNegotiation)
                    .MapSuccess(_ => Unit.Default))
            .AddStep(_startAudioFocusInterruption, _stopAudioFocusInterruption)
            .AddStep(_startPreparingAudioSettingsForVonage, _stopPreparingAudioSettingsForVonage)
            .AddStep(_openChannels, () => _openSessionId!, _closeChannels)
            .AddStep(_startRemoteHalCommand, () => _openSessionId!, _stopRemoteHalCommand, () => _sessionMode!)
            .AddStep(_startDetectingHiStatus)
            .Build()
            .Replay(1)
            .AutoConnect();

        return _sessionPipeline!;
    }

    public void CloseSession()
    {
        // Dispose signal for this close chain only; it fires from Finally once closing ends.
        var disposeStream = new Subject<Unit>();

        // Stops the running start chain and clears the cache, so the next StartSession builds a
        // new one.
        _startSessionDisposeSubject?.OnNext(Unit.Default);
        _startSessionDisposeSubject = null;
        _sessionPipeline = null;

        // Disposing the earlier close subscription stops any close still in progress before a new
        // one starts.
        _closingSession?.Dispose();
        // Stop steps run roughly in reverse of the start order. On any error the handler throws a
        // generic exception and Retry resubscribes, so the whole close chain repeats from its
        // first step until it completes.
        _closingSession = PipelineBuilder.Create(_sessionPipelineSemaphore, disposeStream)
            .AddStep(_closeChannels)
            .AddStep(_stopRemoteHalCommand, () => _sessionMode!)
            .AddStep(_disconnectFromCloud, () => _openSessionId!)
            .AddStep(_cleanVonage)
            .AddStep(_stopAudioFocusInterruption)
            .AddStep(_stopPreparingAudioSettingsForVonage)
            .AddStep(_notifyUninterruptedProcessEnded)
            .Build()
            .DoOnError(_ => throw new Exception("Session closing failed."))
            .Retry()
            .Finally(() =>
            {
                // Runs when the close chain ends or is disposed. The session id is cleared only
                // here, so the stop steps above can still read it.
                _openSessionId = null;
                _textChatMessenger.ClearChat();
                disposeStream.OnNext(Unit.Default);
            })
            .Subscribe();
    }
}
