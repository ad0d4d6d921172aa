using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

/// <summary>
/// Tracks the probe-placement guide state and raises a stale-data notice when no value arrives
/// within 300 ms while the guide is active. All state changes happen under one lock so timer
/// callbacks and incoming values do not interleave.
/// </summary>
public sealed class IMC2RemServiceProbeGuideControl:IDisposable
{
    #region Fields

    private IRemServiceCallback? remServiceCallback;
    private readonly ITimerProvider timerProvider;
    private const double MaxTimeDelayValueMs = 300;
    private object lockObj;
    private ICountdownTimer valueOutOfSyncCountdownTimer;
    private ProbeGuideStatus statusData;
    #endregion

    #region Constructor
    
    public IMC2RemServiceProbeGuideControl(ITimerProvider timerProvider, IRemServiceCallback? remServiceCallback)
    {
        lockObj = new object();
        this.timerProvider = timerProvider;
        this.remServiceCallback = remServiceCallback;
        
        // The callback runs on the timer's thread; it takes the same lock as the handlers, so it
        // cannot fire in the middle of HandleValue or HandleStatus.
        valueOutOfSyncCountdownTimer = this.timerProvider.CreateCountdownTimer(
            300,
            () => { OnValueOutOfSyncTimerElapsed(); });
    }
    #endregion

    #region Properties
    /// <summary>
    /// This value indicates that any communication errors with REM should be ignored, because Phoenix has closed its
    /// connection with REM. Some commands must be sent to REM, but no features in Phoenix are active that are
    /// interested in this result. As a result the result (typically an error) should be discarded and the communication
    /// to REM terminated.
    /// </summary>
    public bool IgnoreDisconnectionOrInactivity { get; set; }
    #endregion    
    
    #region Public interface

    /// <summary>
    /// Register the new callback interface
    /// </summary>
    public void Subscribe(IRemServiceCallback callbacks)
    {
        this.remServiceCallback = callbacks;
    }
    
    /// <summary>
    /// Receives the probe guide value from REM
    /// </summary>
    public void HandleValue(ProbeGuideValueDTO receivedProbeGuideData)
    {
        lock (lockObj)
        {
            // Each value received while active pushes the stale deadline another 300 ms out and
            // clears the unrecoverable flag. A value arriving in any other state stops the timer,
            // but it is still forwarded.
            if (statusData == ProbeGuideStatus.Active)
            {
                InUnrecoverableState = false;
                valueOutOfSyncCountdownTimer.Restart();
            }
            else
            {
                valueOutOfSyncCountdownTimer.Stop();
            }
            SendProbeGuideValue(receivedProbeGuideData.Distance, receivedProbeGuideData.IsPlacementCorrect);
        }
    }

    /// <summary>
    /// Handles status, when the IMC provides the status
    /// </summary>
    public void HandleStatus(ProbeGuideStatus status, StrictSide? side)
    {
        lock (lockObj)
        {
            // Only leaving Active stops the timer. Entering Active does not start it; the first
            // value does.
            if (status != ProbeGuideStatus.Active)
            {
                valueOutOfSyncCountdownTimer.Stop();
            }
            statusData = status;
            SendProbeGuideStatus(statusData, side);
        }
    }
        
    /// <summary>
    /// Change status due to probe guide being closed
    /// </summary>
    public void HandleClose()
    {
        lock (lockObj)
        {
            statusData = ProbeGuideStatus.Inactive;
            valueOutOfSyncCountdownTimer.Stop();
            SendProbeGuideClose();
        }
    }

    /// <summary>
    /// This value indicates the system is in an unrecoverable state and should be closed as soon as possible.
    /// </summary>
    public bool InUnrecoverableState { get; set; }
    
    /// <summary>
    /// Handles the unrecoverable state of the system. Returns true when the system was in an unrecoverable state.
    /// </summary>
    public bool HandleUnrecoverableState()
    {
        lock (lockObj)
        {
            if (InUnrecoverableState)
            {
                IgnoreDisconnectionOrInactivity = true;
                
                if (statusData == ProbeGuideStatus.Active)
                {
                    // Lock is reentrant on the same thread, so calling HandleStatus while holding
                    // lockObj does not deadlock.
                    HandleStatus(ProbeGuideStatus.Inactive, null);
                }
                SendConnectionLost();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Handle the received Error DTO
    /// </summary>
    public void HandleCustomError(ErrorDTO error)
    {
        if (error is null)
        {
            return;
        }
            
        // Error 401 resets both flags so the next session starts clean. A guide that was active is
        // reported as Unknown, not Inactive, before the connection is reported lost.
        if (error.Code == 401)
        {
            lock (lockObj)
            {
                valueOutOfSyncCountdownTimer.Stop();
                IgnoreDisconnectionOrInactivity = false;
                InUnrecoverableState = false;

                if (statusData == ProbeGuideStatus.Active)
                {
                    statusData = ProbeGuideStatus.Unknown;
                    SendProbeGuideStatus(statusData, null);
                }
                SendConnectionLost();
            }
        }
        // Forward to RemSystemManager
        RemErrorDescriptor errorDescriptor = new()
        {
            Category = HimsaConverter.ToRemErrorCategory(Himsa.IMC2.DataDefinitions.IMCErrorType.IMC2CustomCommandError), 
            Message = error.Message
        };
        remServiceCallback?.ErrorOccurred(errorDescriptor);
    }

    /// <summary>
    /// Not locked, unlike the other handlers. A precheck failure only downgrades an active guide to
    /// Unknown. Any other category also marks the system unrecoverable for a later
    /// HandleUnrecoverableState call.
    /// </summary>
    public void HandleGenericError(RemErrorCategory remErrorCategory)
    {
        if (statusData == ProbeGuideStatus.Active)
        {
            HandleStatus(ProbeGuideStatus.Unknown, null);
        }
            
        if (remErrorCategory == RemErrorCategory.PrecheckFailed)
        {
            return;
        }
        InUnrecoverableState = true;
    }
    #endregion

    #region Send to subscriptions

    private void SendConnectionLost()
    {
        remServiceCallback?.RemSystemStatusChanged(new RemSystemState { RemConnectionStatus = RemConnectionStatus.Lost });
    }
    
    private void SendProbeGuideStaleData()
    {
        remServiceCallback?.ProbeGuideStaleData();
    }
    
    private void SendProbeGuideStatus(ProbeGuideStatus status, StrictSide? side)
    {
        remServiceCallback?.ProbeGuideStatus(status, side);
    }
    private void SendProbeGuideValue(double distance, bool isPlacementCorrect)
    {
        remServiceCallback?.ProbeGuideValue(distance, isPlacementCorrect);
    }
    
    private void SendProbeGuideClose()
    {
        remServiceCallback?.ProbeGuideClosed();
    }
    #endregion
    
    #region Private Methods
    private void OnValueOutOfSyncTimerElapsed()
    {
        lock (lockObj)
        {
            // Stopped so the stale notice is raised once per silence, not repeatedly; the next
            // active value restarts it.
            valueOutOfSyncCountdownTimer.Stop();
            SendProbeGuideStaleData();
        }
    }
    #endregion
    public void Dispose()
    {
        valueOutOfSyncCountdownTimer.Stop();
    }
}
