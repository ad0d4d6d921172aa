/*
 * Adapts an IMC2 service to the REM service contract: it forwards IMC2 events to one registered
 * callback and turns IMC2 return codes into REM status, capability and error reports. Subscribe
 * must run first, since it attaches every handler and stores the callback; before that, callback
 * calls do nothing. A ServerIsReady event triggers Connect, and heartbeats or received data arm a
 * timer that reports a lost connection if no further signal arrives in time. Target and
 * prescription data go out as serialized custom commands, and inbound RequestTarget events come
 * back through the external-event path. Most measurement operations throw NotSupportedException.
 */
#region

using System;
using System.Collections.Generic;
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.DocumentParsers;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Timer = System.Timers.Timer;

#endregion

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

/// <summary>
/// service for interaction between phoenix and IMC2
/// </summary>
public sealed class IMC2RemLaunchService : IRemService, IDisposable
{
    private readonly IIMC2Service imc2Service;
    /// <summary>
    /// Serves as both the timer interval and the silence limit, in milliseconds, so a lost link is
    /// detected between 10 and about 20 seconds after the last heartbeat.
    /// </summary>
    const int CONNECTION_TIME = 10000;
    /// <summary>
    /// Created stopped, and only EnableHeartbeatTimer starts it.
    /// </summary>
    private readonly Timer heartbeatTimer;
    /// <summary>
    /// Stored in UTC on each heartbeat or data event, and compared against the current UTC time on
    /// every timer tick.
    /// </summary>
    private DateTime heartbeatTimestamp;
    private readonly ILogging logger;
    /// <summary>
    /// Stays null until Subscribe, and every use goes through ?. so events before then are dropped.
    /// </summary>
    private IRemServiceCallback? remSystemCallback;
    private const string PerformanceSensorName = "ImcRemLaunchService";
    public Himsa.Noah.IMC.IIMCClient ImcClient => imc2Service.ImcClient;

    public IMC2RemLaunchService(IIMC2Service service, ILogging? logger = null)
    {
        imc2Service = service;
        // The Elapsed handler is attached in Subscribe, not here.
        heartbeatTimer = new Timer(CONNECTION_TIME);
        this.logger = logger!;
    }

    /// <summary>
    /// Event handler for when checking for connection to IMC.
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="elapsedEventArgs">The eventargs</param>
    private void OnCheckConnection(object? sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
    {
        // Runs on a thread-pool thread, because the timer has no synchronizing object. Example:
        // last heartbeat at 12:00:00.000 and a tick at 12:00:10.500 give 10.5 s, which is more
        // than 10 s, so the connection is reported lost.
        var now = DateTime.Now.ToUniversalTime();
        var difference = now - heartbeatTimestamp;
        var lostConnection = difference > TimeSpan.FromMilliseconds(CONNECTION_TIME);
        if (lostConnection)
        {
            // Removes only the heartbeat subscription and the timer tick; the other IMC2 event
            // handlers stay attached.
            heartbeatTimer.Stop();
            heartbeatTimer.Elapsed -= OnCheckConnection;
            imc2Service.HeartbeatOccurred -= OnHeartbeatOccurred;
            var remSystemState = new RemSystemState() { RemConnectionStatus = RemConnectionStatus.Lost };
            remSystemCallback?.RemSystemStatusChanged(remSystemState);
        }
    }

    public void Disconnect()
    {
        using (Sensor(nameof(Disconnect)))
        {
            // Disconnect is called before the heartbeat handler is removed, so a heartbeat
            // arriving in between can still rearm the timer.
            imc2Service.Disconnect();
            imc2Service.HeartbeatOccurred -= OnHeartbeatOccurred;
            // The timer is detached and stopped only while it is running. If no heartbeat ever
            // started it, the Elapsed handler stays attached.
            if (heartbeatTimer.Enabled)
            {
                heartbeatTimer.Elapsed -= OnCheckConnection;
                heartbeatTimer.Stop();
            }
        }
    }

    public void StoreData()
    {
        using (Sensor(nameof(StoreData)))
        {
            var result = imc2Service.StoreData();
            // The stored-data outcome is reported through the callback, not returned.
            HandleStoreDataResult(result);
        }
    }

    public void StartTubeCalibration(IEnumerable<StrictSide> side)
    {
        // Returns no result; unsupported REM operations on this service throw, so callers must
        // avoid them.
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StartTubeCalibration)} is not supported.");
    }

    public void StartEqualization(IEnumerable<StrictSide> side, RemActivityType remActivityType, MeasurementEnvironment measurementEnvironment, int inputLevel, SignalType signal, int duration)
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StartEqualization)} is not supported.");
    }

    public void StartMeasurement(IEnumerable<StrictSide> side, RemActivityType remActivityType, MeasurementEnvironment measurementEnvironment, int inputLevel, int measurementCurveIndex, SignalType signal, int duration, VocalEffort vocal = VocalEffort.Normal)
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StartMeasurement)} is not supported.");
    }

    public void StopTubeCalibration()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StopTubeCalibration)} is not supported.");
    }

    public void StopEqualization()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StopEqualization)} is not supported.");
    }

    public void StopMeasurement()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StopMeasurement)} is not supported.");
    }

    public void SetMaxSoundlevel(IEnumerable<StrictSide> sides, Spectrum levels)
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(SetMaxSoundlevel)} is not supported.");
    }

    public RemSignalProperties[] GetCSignals()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(GetCSignals)} is not supported.");
    }

    public RemCouplerType[] GetCCouplerCodes()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(GetCCouplerCodes)} is not supported.");
    }

    public RemMeasurementType[] GetCMeasTypes()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(GetCMeasTypes)} is not supported.");
    }

    public RemTargetInfo GetRemTargetInfo()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(GetRemTargetInfo)} is not supported.");
    }

    public RemTarget GetRemTarget(RemTargetParameters remTargetParameters)
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(GetRemTarget)} is not supported.");
    }

    public void SendPrescriptionDataToRem(RemSetPrescriptionData prescriptionData)
    {
        var documentParser = new DocumentParser();
        // Converts the data to a DTO, wraps it as a SetPrescription request at version 1.0.0 and
        // sends it; the reply from SendCustomCommand is discarded.
        var setPrescriptionDTO = DTOConverter.ToRemSetPrescriptionDataDTO(prescriptionData);
        var xmlDoc = documentParser.SerializeRequest(setPrescriptionDTO, "SetPrescription", "1.0.0");
        imc2Service.SendCustomCommand(xmlDoc, out _);
        logger.LogMessage(
            nameof(IMC2RemLaunchService),
            ApplicationService.LoggingService.Level.Info,
            $"Proprietary target rationale {prescriptionData.SupportedRationales[0]} was sent to REM Module");
    }

    public void ShowModule()
    {
        var result = imc2Service.ShowModule();
        // Only ShowModule results go through HandleResult, so its default-case message names
        // ShowModule.
        HandleResult(result);
    }

    /// <summary>
    /// Send Target to Rem
    /// </summary>
    /// <param name="targetData">The target set from template</param>
    public void SendTargetDataToRem(RemSetTargetData targetData)
    {
        var documentParser = new DocumentParser();
        var setTargetDTO = DTOConverter.ToRemSetTargetDataDTO(targetData);
        // Uses the same request envelope as prescriptions, with the method name SetTarget and
        // version 1.0.0.
        var xmlDoc = documentParser.SerializeRequest(setTargetDTO, "SetTarget", "1.0.0");
        imc2Service.SendCustomCommand(xmlDoc, out _);
        logger.LogMessage(
            nameof(IMC2RemLaunchService),
            ApplicationService.LoggingService.Level.Info,
            $"Target for proprietary rationale {targetData.Rationale} was sent to REM Module");
    }

    public Sideable<RemCalibration> RequestCalibration()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(RequestCalibration)} is not supported.");
    }

    public void SetTargetCurve(TargetCurve target)
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(SetTargetCurve)} is not supported.");
    }

    public ProbeGuideConfig PrepareProbeGuide()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(PrepareProbeGuide)} is not supported.");
    }

    public void StartProbeGuide(StrictSide side)
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StartProbeGuide)} is not supported.");
    }

    public void StopProbeGuide()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(StopProbeGuide)} is not supported.");
    }

    public void CloseProbeGuide()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(CloseProbeGuide)} is not supported.");
    }

    public string[] Discovery()
    {
        throw new NotSupportedException($"{nameof(IMC2RemLaunchService)}.{nameof(Discovery)} is not supported.");
    }

    private void Connect()
    {
        using (Sensor(nameof(Connect)))
        {
            imc2Service.Connect();
            // Asks the callback for prescription data right after connecting, so it is requested
            // once per ServerIsReady event.
            remSystemCallback?.PrescriptionDataRequested();
        }
    }

    #region Private Methods

    /// <summary>
    /// Maps a ShowModule return code: OtherError marks the FullUI capability unavailable,
    /// ErrorInFullUIMode reports the Mode1 connection state, OK does nothing, and any other code
    /// reports a ModuleBusy error.
    /// </summary>
    private void HandleResult(IMC2RetParam result)
    {
        switch (result)
        {
            case IMC2RetParam.OtherError:
                remSystemCallback?.RemCapabilityStatusChanged(RemCapability.FullUI, RemCapabilityValue.NotAvailable);
                break;
            case IMC2RetParam.ErrorInFullUIMode:
            {
                var state = new RemSystemState { RemConnectionStatus = RemConnectionStatus.Mode1 };
                remSystemCallback?.RemSystemStatusChanged(state);
                break;
            }
            case IMC2RetParam.OK:
                break;
            default:
            {
                remSystemCallback?.ErrorOccurred(new RemErrorDescriptor
                {
                    Category = RemErrorCategory.ModuleBusy,
                    Message = "Error when trying to ShowModule in FullUI mode."
                });
                break;
            }
        }
    }

    private void HandleStoreDataResult(IMC2RetParam result)
    {
        // Both OK and DataIsStored count as success; every other code reports false.
        if (result is IMC2RetParam.OK or IMC2RetParam.DataIsStored)
        {
            remSystemCallback?.StoreDataCompleted(true);
        }
        else
        {
            remSystemCallback?.StoreDataCompleted(false);
        }
    }

    /// <summary>
    /// Unsubscribe from the events of the IMC2 service.
    /// </summary>
    private void Unsubscribe()
    {
        imc2Service.ExternalEvent -= Imc2ServiceOnExternalEvent;
        imc2Service.DataReceived -= Imc2ServiceOnDataReceived;
        imc2Service.HeartbeatOccurred -= OnHeartbeatOccurred;
        imc2Service.ServerIsReady -= Imc2ServiceOnServerIsReady;
        imc2Service.Connected -= Imc2ServiceOnConnected;
        imc2Service.Disconnected -= Imc2ServiceOnDisconnected;
        imc2Service.PrepareSystemFailed -= Imc2ServicePrepareSystemFailed;
        imc2Service.ErrorOccurred -= Imc2ServiceOnErrorOccurred;
        heartbeatTimer.Elapsed -= OnCheckConnection;
        heartbeatTimer.Stop();
    }

    private void Imc2ServiceOnExternalEvent(object? sender, IMC2DataReadyEventArgs eventArgs)
    {
        var documentParser = new DocumentParser();
        // Only external events whose method name is RequestTarget are handled; all others are
        // ignored.
        var methodName = documentParser.GetMethodName(eventArgs.Message);
        if (methodName == "RequestTarget")
            Imc2ServiceOnTargetRequested(eventArgs.Message);
    }

    /// <summary>
    /// Forwards a target request to the callback.
    /// </summary>
    private void Imc2ServiceOnTargetRequested(string payload)
    {
        var documentParser = new DocumentParser();
        var success = documentParser.TryGetDataVersion(payload, out var dataVersion);
        // Accepts only payloads whose data version starts with "1.". A version that cannot be
        // read, or a failed deserialization, drops the request without notifying anyone.
        if (success && dataVersion!.StartsWith("1."))
        {
            var success2 = documentParser.TryDeserializeSlimRequest<RequestTargetInfoDTO>(payload, out var requestTargetInfo);
            if (success2)
                remSystemCallback?.TargetRequested(DTOConverter.ToRequestTargetInfo(requestTargetInfo!));
        }
    }

    private void OnHeartbeatOccurred(object? sender, IMC2DataReadyEventArgs imc2DataReadyEventArgs)
    {
        // A heartbeat and any received data both count as signs of life.
        EnableHeartbeatTimer();
    }

    private void Imc2ServiceOnDataReceived(object? sender, EventArgs eventArgs)
    {
        EnableHeartbeatTimer();
    }

    private void Imc2ServiceOnDisconnected(object? sender, EventArgs eventArgs)
    {
        // Removes handlers first, so no heartbeat or timer tick can report Lost after Disconnected
        // has been sent.
        Unsubscribe();
        var remSystemState = new RemSystemState { RemConnectionStatus = RemConnectionStatus.Disconnected };
        remSystemCallback?.RemSystemStatusChanged(remSystemState);
    }

    private void Imc2ServicePrepareSystemFailed(object? sender, EventArgs e)
    {
        // A failed preparation tears down all subscriptions like a disconnect, but it is reported
        // as Lost.
        Unsubscribe();
        var remSystemState = new RemSystemState { RemConnectionStatus = RemConnectionStatus.Lost };
        remSystemCallback?.RemSystemStatusChanged(remSystemState);
    }

    private void Imc2ServiceOnConnected(object? sender, EventArgs eventArgs)
    {
        var details = new RemSystemState { RemConnectionStatus = RemConnectionStatus.Connected };
        remSystemCallback?.RemSystemStatusChanged(details);
    }

    private void Imc2ServiceOnErrorOccurred(object? sender, IMC2ErrorDataEventArgs imc2ErrorDataEventArgs)
    {
        // The IMC2 error type is converted to a REM category, and the IMC2 message is passed
        // through unchanged.
        var remErrorCategory = HimsaConverter.ToRemErrorCategory(imc2ErrorDataEventArgs.ErrorType);
        var remErrorDescriptor = new RemErrorDescriptor { Category = remErrorCategory, Message = imc2ErrorDataEventArgs.Message };
        remSystemCallback?.ErrorOccurred(remErrorDescriptor);
    }

    #endregion

    #region IRemService

    public void Subscribe(IRemServiceCallback callbacks)
    {
        // Calling this more than once attaches each handler again, and the later callback replaces
        // the earlier one.
        imc2Service.ErrorOccurred += Imc2ServiceOnErrorOccurred;
        imc2Service.ServerIsReady += Imc2ServiceOnServerIsReady;
        imc2Service.Connected += Imc2ServiceOnConnected;
        imc2Service.Disconnected += Imc2ServiceOnDisconnected;
        imc2Service.PrepareSystemFailed += Imc2ServicePrepareSystemFailed;
        imc2Service.DataReceived += Imc2ServiceOnDataReceived;
        imc2Service.ExternalEvent += Imc2ServiceOnExternalEvent;
        imc2Service.HeartbeatOccurred += OnHeartbeatOccurred;
        // Attaching the tick handler does not start the timer; the first heartbeat or data event
        // does.
        heartbeatTimer.Elapsed += OnCheckConnection;
        remSystemCallback = callbacks;
    }

    public void SetMeasurementEnvironment(MeasurementEnvironment measurementEnvironment)
    {
        // Not supported by IMC2 REM, no-op.
    }

    private void Imc2ServiceOnServerIsReady(object? sender, EventArgs e)
    {
        Connect();
    }

    #endregion

    private void EnableHeartbeatTimer()
    {
        // Starts the timer only if it is stopped. Calling Start again would not restart the
        // interval, because refreshing the timestamp is what keeps the connection alive.
        if (!heartbeatTimer.Enabled)
        {
            heartbeatTimer.Start();
        }
        heartbeatTimestamp = DateTime.Now.ToUniversalTime();
    }

    /// <summary>
    /// When logger is null the sensor is null, and the using blocks that wrap calls then skip
    /// disposal.
    /// </summary>
    private IDisposable Sensor(string name) => ((ISensorLogging?)logger)?.CreatePerformanceSensor(PerformanceSensorName, name)!;

    /// <summary>
    /// Disposes the logger and the timer but does not detach the IMC2 event handlers; call
    /// Unsubscribe or Disconnect for that.
    /// </summary>
    public void Dispose()
    {
        ((IDisposable)logger)?.Dispose();
        heartbeatTimer?.Dispose();
    }
}
