/*
 * Drives instrument detection for a fitting session and keeps the medium connection storage in
 * step with it. StartDetection checks the session, holds a NOAH office event lock, disconnects,
 * finds or creates a medium connection session and assigns the medium if needed. It then marks
 * detection in progress, raises the detection-started callback and runs hardware detection, plus a
 * medium speed scan for listed mediums. StopDetection reads the stored state to decide whether to
 * abort detection or medium assignment. PlaySpottingBeeps always schedules a completion callback.
 * Hardware callbacks are passed through the action queue wrappers.
 */
using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManagerInterface;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Registered as a singleton, so one instance and its wrapped callback object serve every session.
/// </summary>
[Export("Implementation", typeof(IDetectManagerBase<IQueueExclusivityContext, Task>), IsSingleton = true)]
internal class DetectManager : IDetectManagerBase<IQueueExclusivityContext, Task>, IRemappableService, ILoggable
{
    private readonly IUICallbacks callbacks;

    private readonly IDetectionBeepSupport detectionBeepSupport;
    private readonly IConnectCore connectCore;

    private readonly ISessionStorage sessionStorage;
    private readonly IMediumConnectionStorage mediumConnectionStorage;
    private readonly IMediumConnectionSessionProvider mediumConnectionSessionProvider;
    private readonly IHIConnectionManager hiConnectionManager;
    private readonly IMediumDetectionManager mediumDetectionManager;
    private readonly IActionQueue actionQueue;
    private readonly IDetectionCallbacks halDetectionCallbacks;
    private readonly ILoggingSupport<DetectManager> loggingSupport;

    /// <summary>
    /// Only mediums in this array get the extra speed scan after detection; with IRDA alone, no
    /// other medium triggers ScanMediumForSpeedPropertyChanges.
    /// </summary>
    private readonly CommunicationMedium[] mediumsToScanForSpeedPropertyChanges = new CommunicationMedium[]
    {
        CommunicationMedium.IRDA,
    };

    /// <inheritdoc />
    public ILogging Logging { get; }

    [ImportingConstructor]
    public DetectManager(
        IUICallbacks callbacks,
        IDetectionCallbacksWithAsyncSupport halDetectionCallbacks,
        [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
        [Instance("ServiceWrapper")] IMediumDetectionManager mediumDetectionManager,
        IActionQueue actionQueue,
        ISessionStorage sessionStorage,
        IMediumConnectionStorage mediumConnectionStorage,
        IMediumConnectionSessionProvider mediumConnectionSessionProvider,
        IDetectionBeepSupport detectionBeepSupport, IConnectCore connectCore, ILoggingSupport<DetectManager> loggingSupport)
    {
        this.sessionStorage = sessionStorage;
        this.mediumConnectionStorage = mediumConnectionStorage;
        this.mediumConnectionSessionProvider = mediumConnectionSessionProvider;
        this.connectCore = connectCore;
        this.callbacks = callbacks;
        this.hiConnectionManager = hiConnectionManager;
        this.mediumDetectionManager = mediumDetectionManager;
        this.actionQueue = actionQueue;
        // The injected HAL callbacks are wrapped with the action queue and medium connection
        // storage, and this wrapper, not the raw object, is what AssignMediumAsync and DetectAsync
        // receive.
        this.halDetectionCallbacks = new QueueingHalDetectionCallbacks(halDetectionCallbacks, actionQueue, loggingSupport.UnderlyingLogger, mediumConnectionStorage);
        this.detectionBeepSupport = detectionBeepSupport;
        Logging = loggingSupport.UnderlyingLogger;
        this.loggingSupport = loggingSupport;
    }

    /// <summary>
    /// A missing session or a failed medium assignment ends the call quietly, while a medium
    /// connection that cannot be found after creation throws InvalidOperationException.
    /// </summary>
    public async Task StartDetection(IQueueExclusivityContext context, CommunicationMedium medium, bool enableCoreDumpQuerying, bool unlockNoahEvents = false)
    {
        this.Log().ThisMethodCall();

        if (!this.sessionStorage.DoesSessionExist(context.Context))
        {
            this.Log().WarnNoSession(context.Context);
            return;
        }

        // The using block keeps the lock for the whole start sequence and disposes it on every
        // exit, including early returns and exceptions.
        using (new NoahOfficeEventLock(this.callbacks, context.Context))
        {
            if (unlockNoahEvents)
            {
                this.Log().Debug("Releasing NOAH lock");
                this.callbacks.RaiseNoahOfficeLockableState(context.Context, false);
            }

            // Any existing connection for the context is dropped before the medium connection
            // session is found or created.
            await this.connectCore.Disconnect(context, false, false, true).ConfigureAwait(false);

            string fittingSessionId = context.Context;

            MediumConnectionSessionCreationResult mediumConnectionCreationResult = await this.mediumConnectionSessionProvider.FindOrCreateMediumConnectionSessionAsync(
                fittingSessionId,
                medium,
                enableCoreDumpQuerying).ConfigureAwait(false);

            // Assignment is requested only when the session has no medium assigned yet; if
            // AssignMediumAsync returns false, nothing is written to storage and no callback is
            // raised.
            if (!mediumConnectionCreationResult.IsMediumAssigned)
            {
                //HW-803 mediumConnectionCreationResult is new because session has been restarted
                loggingSupport.HalFacadeAssignMediumCall();
                if (!await this.hiConnectionManager.AssignMediumAsync(
                       mediumConnectionCreationResult.MediumConnectionSessionId,
                       this.halDetectionCallbacks,
                       mediumConnectionCreationResult.MediumConnectionString).ConfigureAwait(false))
                {
                    return;
                }
            }

            if (!this.mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionCreationResult.MediumConnectionSessionId, out IMediumConnectionSessionTransaction? mcTx))
            {
                throw new InvalidOperationException($"Unable to find medium connection for mediumConnectionId={mediumConnectionCreationResult}, fittingsessionId={fittingSessionId}");
            }

            // Resets detection state: status InProgress, an empty instrument list, and
            // IsMediumAssigned set so a later StopDetection aborts detection rather than
            // assignment. The changes persist only through Commit.
            using (mcTx)
            {
                mcTx.Session.DetectionStatus = InstrumentDetectionStatus.InProgress;
                mcTx.Session.DetectedInstruments = Array.Empty<InstrumentBase>();
                mcTx.Session.IsMediumAssigned = true;
                mcTx.Commit();
            }

            // Notify the value cache
            this.callbacks.RaiseDetectionStarted(mcTx.Session.FittingSessionId);

            // Common Detect parts.
            loggingSupport.HalFacadeDetectCalled(mcTx.MediumConnectionSessionId);
            // The scan mode comes from the medium via MediumHelper.GetScanMode, and the queued HAL
            // callbacks are the ones handed to the hardware layer here.
            await this.hiConnectionManager.DetectAsync(mcTx.MediumConnectionSessionId, this.halDetectionCallbacks, MediumHelper.GetScanMode(medium)).ConfigureAwait(false);
            if (this.mediumsToScanForSpeedPropertyChanges.Contains(medium))
            {
                // Runs after DetectAsync has completed and while the NOAH event lock is still
                // held.
                await this.ScanMediumForSpeedPropertyChanges(mcTx.MediumConnectionSessionId, medium, enableCoreDumpQuerying);
            }
        }
    }

    /// <summary>
    /// Returns false when the session or its medium connection is missing, otherwise true. An
    /// assigned medium with detection InProgress gets a detection abort. An unassigned medium gets
    /// an assignment abort. An assigned medium in any other status gets no abort but still returns
    /// true.
    /// </summary>
    public bool StopDetection(string fittingSessionId)
    {
        this.Log().ThisMethodCall();

        if (!this.sessionStorage.DoesSessionExist(fittingSessionId))
        {
            this.Log().WarnNoSession(fittingSessionId);
            return false;
        }

        if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession? detect))
        {
            return false;
        }

        if (detect.IsMediumAssigned)
        {
            if (detect.DetectionStatus == InstrumentDetectionStatus.InProgress)
            {
                this.Log().Debug("Aborting Detection");
                this.hiConnectionManager.AbortAsync(detect.MediumConnectionId).ConfigureAwait(false);
                this.Log().Debug("Detection aborted.");
            }
        }
        else
        {
            this.Log().Debug("Aborting AssignMedium");
            this.hiConnectionManager.AbortAssignMediumAsync(detect.MediumConnectionId).ConfigureAwait(false);
            this.Log().Debug("AssignMedium aborted.");
        }

        return true;
    }

    /// <summary>
    /// Every path raises RaisePlayingSpottingBeepsCompleted after a delay. The delay is the event
    /// delay when the session or medium connection is missing, and the spotting duration once beeps
    /// are started. The method itself returns without waiting.
    /// </summary>
    public void PlaySpottingBeeps(string fittingSessionId, string communicationChannel, int volume)
    {
        this.Log().ThisMethodCall();
        int extraMs = detectionBeepSupport.GetEventDelayDuration();

        if (!this.sessionStorage.DoesSessionExist(fittingSessionId))
        {
            this.Log().WarnNoSession(fittingSessionId);
            Task.Delay(extraMs).ContinueWith(_ => this.callbacks.RaisePlayingSpottingBeepsCompleted(fittingSessionId, communicationChannel));
            return;
        }

        if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession? detect))
        {
            this.Log().Warn("Detection was not started before {0}", fittingSessionId);
            Task.Delay(extraMs).ContinueWith(_ => this.callbacks.RaisePlayingSpottingBeepsCompleted(fittingSessionId, communicationChannel));
            return;
        }

        // Maps the raw volume to a level index; with DetectionBeepSupport, 12 becomes 2.
        int volumeAsIndex = detectionBeepSupport.VolumeToIndex(volume);

        // play spotting beeps
        this.hiConnectionManager.PlaySideRecognitionBeepsAsync(detect.MediumConnectionId, communicationChannel, volumeAsIndex);
        this.Log().Info(string.Format(CultureInfo.InvariantCulture, "Play instrument detection beep channel={0}, volume={1}, session={2}", communicationChannel, volume, fittingSessionId));

        int duration = detectionBeepSupport.GetSpottingDuration();
        Task.Delay(duration).ContinueWith(_ => this.callbacks.RaisePlayingSpottingBeepsCompleted(fittingSessionId, communicationChannel));

        this.Log().Debug(string.Format(CultureInfo.InvariantCulture, "Instrument detection in session {0} is beeping...", fittingSessionId));
    }

    /// <summary>
    /// Each StrictSide value gets its channel from communicationChannel within one write
    /// transaction, and all sides persist together through the single Commit after the loop.
    /// </summary>
    public void SetCommunicationChannel(string fittingSessionId, Sideable<string> communicationChannel)
    {
        this.Log().ThisMethodCall();

        using IMediumConnectionSessionTransaction? mcTx = this.mediumConnectionStorage.FindMediumConnectionForWrite(fittingSessionId);
        foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
        {
            mcTx.Session.AssignPortToSide(communicationChannel.Value(side), side);
        }

        mcTx.Commit();
    }

    /// <summary>
    /// Clears only the detected instruments, leaving DetectionStatus and IsMediumAssigned as they
    /// were; a missing session or medium connection leaves storage untouched.
    /// </summary>
    public void ClearDetection(string fittingSessionId)
    {
        this.Log().ThisMethodCall();

        if (!this.sessionStorage.DoesSessionExist(fittingSessionId))
        {
            this.Log().WarnNoSession(fittingSessionId);
            return;
        }

        if (this.mediumConnectionStorage.TryFindMediumConnectionForWrite(fittingSessionId, out IMediumConnectionSessionTransaction? mcTx))
        {
            using (mcTx)
            {
                mcTx.Session.DetectedInstruments = Array.Empty<InstrumentBase>();
                mcTx.Commit();
            }
        }
    }

    /// <summary>
    /// The speed callbacks are wrapped so their events go through the action queue, and only the
    /// mapped name of the given medium is scanned, using NormalScan.
    /// </summary>
    private async Task ScanMediumForSpeedPropertyChanges(string mediumSessionId, CommunicationMedium medium, bool isHighSpeedMedium)
    {
        IMediumDetectionCallbacks detectionCallbacks = new MediumSpeedDetectionCallbacks(isHighSpeedMedium, this.callbacks);
        var mediumDetectionCallbacks = new QueuingMediumSpeedDetectionCallbacksWrapper(this.actionQueue, detectionCallbacks);
        string mediumName = MediumHelper.MediumNameMapper[medium];
        await this.mediumDetectionManager.DetectMediumsAsync(mediumSessionId, mediumDetectionCallbacks, DetectionScanMethod.NormalScan, new[] { mediumName }).ConfigureAwait(false);
    }
}
