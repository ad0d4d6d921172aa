/*
 * Wraps an IMC control client and re-raises its events as this service's own events, with the
 * service itself as sender. Subscriptions follow a fixed lifecycle. The constructor attaches only
 * the startup events plus DataReceived and ExternalEvent. OnPrepareSystemEnded swaps the startup
 * handlers for the operational ones (error, heartbeat, curve, equalization, measurement).
 * Disconnect or a failed prepare stops the client and detaches the handlers. A measurement or
 * equalization asked for on both sides is split into a left run followed by a right run whenever
 * the server changes the requested side, and the shared isBothActive flag tracks that split across
 * the two end events.
 */
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using TargetCurve = Himsa.IMC2.DataDefinitions.TargetCurve;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    public class IMC2Service : IIMC2Service
    {                  
        private readonly IIMCControlClient imcClient;
        private MeasurementConditions measurementConditions;
        private int measurementCurveIndex;
        private readonly ILogging? logger;
        private readonly ShowMode showMode;
        /// <summary>
        /// Wrapped in a ValueWrapper so the calibration service shares this same flag instance. It
        /// is true only while a left-then-right split is in progress, and StopMeasurement,
        /// StopEqualization and OnMeasurementEnded clear it.
        /// </summary>
        private readonly ValueWrapper<bool> isBothActive = new(false);
        private readonly IMC2CalibrationService imc2CalibrationService;
        
        /// <inheritdoc/> 
        public event EventHandler? ServerIsReady;

        /// <inheritdoc/> 
        public event EventHandler? Connected;
        /// <inheritdoc/>         
        public event EventHandler? Disconnected;
        /// <inheritdoc/> 
        public event EventHandler? PrepareSystemFailed;

        /// <inheritdoc/> 
        public event EventHandler<IMC2DataReadyEventArgs>? HeartbeatOccurred;
        /// <inheritdoc/>         
        public event EventHandler<IMC2DataReadyEventArgs>? Progressing;
        /// <inheritdoc/>         
        public event EventHandler<IMC2DataReadyEventArgs>? TubeCalibrationEnded;
        /// <inheritdoc/>         
        public event EventHandler<IMC2DataReadyEventArgs>? EqualizationEnded;
        /// <inheritdoc/>         
        public event EventHandler<IMC2DataReadyEventArgs>? MeasurementEnded;
        /// <inheritdoc/>         
        public event EventHandler<IMC2DataReadyEventArgs>? ExternalEvent;
        /// <inheritdoc/>         
        public event EventHandler<IMC2ErrorDataEventArgs>? ErrorOccurred;
        /// <inheritdoc/>         
        public event EventHandler<EventArgs>? DataReceived;


        /// <summary>
        /// The IIMCClient used by this service.
        /// </summary>
        public IIMCClient ImcClient
        {
            get {return imcClient;}
        }

        /// <summary>
        /// The chained constructor runs first: it builds a NoahIMC2Client with the same logger and
        /// attaches the startup handlers, and only then are logger and showMode stored. Through the
        /// other constructor the logger stays null and showMode keeps its default.
        /// </summary>
        public IMC2Service(ShowMode showMode, ILogging? logger = null) : this(new NoahIMC2Client(logger))
        {
            this.logger = logger;
            this.showMode = showMode;
        }

        public IMC2Service(IIMCControlClient client)
        {
            imcClient = client;

            // Only the startup events are attached here. Error, heartbeat, curve and end events
            // are added in OnPrepareSystemEnded, so none of them reach subscribers before the
            // system has been prepared.
            imcClient.ServerIsReady += OnServerIsReady;
            imcClient.PrepareSystemEnded += OnPrepareSystemEnded;

            // These events are always handled
            imcClient.DataReceived += OnDataReceived;
            imcClient.ExternalEvent += OnExternalEvent;

            // The calibration service receives the client and the shared isBothActive flag. The
            // two lambdas re-raise its results through this service's TubeCalibrationEnded and
            // Progressing events, passing on the sender the calibration service gives rather than
            // replacing it with this.
            imc2CalibrationService = new IMC2CalibrationService(imcClient, isBothActive , 
                (object? sender, IMC2DataReadyEventArgs e) =>
                {
                    TubeCalibrationEnded?.Invoke(sender, e);
                },
                (object? sender, IMC2DataReadyEventArgs e) =>
                {
                    Progressing?.Invoke(sender, e);
                });
        }

        private void OnErrorOccurred(object? sender, IMC2ErrorDataEventArgs eventArgs)
        {
            logger?.Error($"{eventArgs.ErrorType} {eventArgs.Message}");
            ErrorOccurred?.Invoke(this, eventArgs);
        }

        private void OnHeartbeatOccurred(object? sender, IMC2DataReadyEventArgs eventArgs)
        {
            HeartbeatOccurred?.Invoke(this, eventArgs);
        }

        private void OnPrepareSystemEnded(object? sender, IMC2DataReadyEventArgs eventArgs)
        {
            // Connected is raised first. The startup handlers are then removed, so a later
            // PrepareSystemEnded no longer reaches this method and cannot attach the operational
            // handlers a second time.
            Connected?.Invoke(this, EventArgs.Empty);
            imcClient.ServerIsReady -= OnServerIsReady;
            imcClient.PrepareSystemEnded -= OnPrepareSystemEnded;
            
            // Events which are only registered when the Prepare System is completed (successful)
            imcClient.ErrorOccurred += OnErrorOccurred;
            imcClient.HeartbeatOccurred += OnHeartbeatOccurred;
            imcClient.NewCurveReady += OnProgress;
            imcClient.EqualizationEnded += OnEqualizationEnded;
            imcClient.MeasurementEnded += OnMeasurementEnded;
            imc2CalibrationService.Subscribe();

        }

        private void OnServerIsReady(object? sender, EventArgs eventArgs)
        {
            ServerIsReady?.Invoke(this, EventArgs.Empty);
        }

        public void Connect()
        {
            // Connecting consists only of selecting protocol version 102 on the client. Connected
            // is raised later, from OnPrepareSystemEnded.
            imcClient.SetProtocolNo(IMC2CmdParamProtocolNo.ProtocolVersion102);
        }

        public IMC2RetParam ShowModule()
        {
            return ShowModule(showMode);
        }

        public void Disconnect()
        {
            // The client is stopped first and Disconnected is raised before the handlers are
            // detached.
            imcClient.Stop();            
            Disconnected?.Invoke(this, EventArgs.Empty);
            Unsubscribe();
        }

        private IMC2RetParam ShowModule(ShowMode showMode)
        {
            // Pass any data needed along with showMode. This is WindowHandle in case of show mode ShowMode1
            object moduleEx = new ShowModuleEX(){ ShowMode = showMode};
            // Only ShowMode1 also sends the main window handle of the current process. Every other
            // mode sends just the mode. The object is passed by ref because the client API takes
            // it that way.
            if (showMode == ShowMode.ShowMode1)
            {
                IntPtr windowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                moduleEx = new ShowModuleEX() { ShowMode = showMode, ClientWindowHandle = windowHandle };
            }
            return imcClient.SetShowModule(ref moduleEx);
        }
        
        public void NotifyPrepareSystemFailed()
        {
            imcClient.Stop();
            PrepareSystemFailed?.Invoke(this, EventArgs.Empty);
            Unsubscribe();
        }

        /// <summary>
        /// Both the plain and the side variants of the end handlers are removed, because which one
        /// is attached depends on whether a split was running.
        /// </summary>
        private void Unsubscribe()
        {
            // The IMC2 library holds all callback data, which must be manually managed.
            imcClient.HeartbeatOccurred -= OnHeartbeatOccurred;
            imcClient.NewCurveReady -= OnProgress;
            imcClient.EqualizationEnded -= OnEqualizationEnded;
            imcClient.EqualizationEnded -= OnSideEqualizationEnded;
            imcClient.MeasurementEnded -= OnMeasurementEnded;
            imcClient.MeasurementEnded -= OnSideMeasurementEnded;
            imcClient.ErrorOccurred -= OnErrorOccurred;
            imcClient.DataReceived -= OnDataReceived;
            imcClient.ExternalEvent -= OnExternalEvent;
            imc2CalibrationService.Unsubscribe();
        }
        
        public IMC2RetParam StoreData()
        {
            return imcClient.StoreData();
        }

        private void OnProgress(object? sender, IMC2DataReadyEventArgs eventArgs)
        {
            SendPossibleProgressData(eventArgs);
        }

        // Progress is only forwarded when not in both sides mode
        private void SendPossibleProgressData(IMC2DataReadyEventArgs eventArgs)
        {
            // Progress for a both-sides run is filtered out. Only single-side progress reaches
            // Progressing subscribers, including progress forwarded from OnMeasurementEnded.
            if (eventArgs.Side != TSide.tsBothSide)
            {
                Progressing?.Invoke(this, eventArgs);
            }
        }

        public IMC2RetParam StartTubeCalibration(TSide side)
        {
           return imc2CalibrationService.StartTubeCalibration(side);
        }

        public IMC2RetParam StopTubeCalibration()
        {
            return imc2CalibrationService.StopTubeCalibration();
        }

        /// <summary>
        /// The handler is removed in both variants and then added once, so a single
        /// OnMeasurementEnded is attached however often a measurement is started.
        /// </summary>
        public IMC2RetParam StartMeasurement(MeasurementConditions conditions, int measurementCurveIndex)
        {
            // Ghost events problem IMC2 Library
            imcClient.MeasurementEnded -= OnSideMeasurementEnded;
            imcClient.MeasurementEnded -= OnMeasurementEnded;
            imcClient.MeasurementEnded += OnMeasurementEnded;
            
            measurementConditions = conditions;
            this.measurementCurveIndex = measurementCurveIndex;
            // measurementConditions is passed by ref, and the server may write back changed
            // values, such as a different Side.
            IMC2RetParam result = imcClient.SetMeasurementConditions(ref measurementConditions);

            // Fast path: the set succeeded and the server kept the requested side, so the
            // measurement starts at once. An error, or a changed side, falls through to
            // negotiation.
            if (result != IMC2RetParam.IMC2Error && conditions.Side == measurementConditions.Side)
            {
                return imcClient.StartMeasurement(measurementCurveIndex);
            }
            // A split happens only when both sides were requested and the server returned another
            // side. The left run is then measured first, and its end goes to
            // OnSideMeasurementEnded.
            if (conditions.Side == TSide.tsBothSide && conditions.Side != measurementConditions.Side)
            {
                // Split the measurement in two separate measurements
                imcClient.MeasurementEnded -= OnMeasurementEnded;
                imcClient.MeasurementEnded += OnSideMeasurementEnded;
                conditions.Side = TSide.tsLeftSide;
                isBothActive.Value = true;
            }
                
            // Negotiate the conditions and start the measurement
            conditions = MeasurementConditionsNegotiation.Negotiate(conditions, measurementConditions);
            // The negotiated conditions are sent again. An IMC2Error from this second set returns
            // before any measurement is started.
            measurementConditions = conditions; 
            result = imcClient.SetMeasurementConditions(ref measurementConditions);
            if (result == IMC2RetParam.IMC2Error)
            {
                return result;
            }
            result = imcClient.StartMeasurement(measurementCurveIndex);
            return result;
        }

        /// <summary>
        /// The handler swap comes first, so the right-side run's end arrives at OnMeasurementEnded
        /// and not here again.
        /// </summary>
        private void OnSideMeasurementEnded(object? sender, IMC2DataReadyEventArgs e)
        {
            imcClient.MeasurementEnded -= OnSideMeasurementEnded;
            imcClient.MeasurementEnded += OnMeasurementEnded;
            
            // When the flag was cleared (for example by StopMeasurement) and there is a
            // subscriber, the left result is reported as final and the right run is skipped.
            if (!isBothActive.Value && MeasurementEnded is not null)
            {
                MeasurementEnded(this, e);
                return;
            }
            
            // Set headphone to the right side and start the measurement
            measurementConditions.Side = TSide.tsRightSide;
            // Reuses the stored conditions and curve index from StartMeasurement, changing only
            // Side. The result of this set is not checked.
            imcClient.SetMeasurementConditions(ref measurementConditions);
            var result = imcClient.StartMeasurement(measurementCurveIndex);
            // If the right run cannot start, the left run's event args are re-sent with Status
            // Error. On success nothing is raised here, and the right run's end is reported
            // instead.
            if (result != IMC2RetParam.Success && MeasurementEnded is not null)
            {
                e.Status = IMC2RetParam.Error;
                MeasurementEnded(this, e);
            }
        }

        public IMC2RetParam StopMeasurement()
        {
            // The flag is cleared before stopping, so a pending OnSideMeasurementEnded forwards
            // the left result instead of starting the right run.
            isBothActive.Value = false;
            return imcClient.StopMeasurement(StopMeasurementParameter.Wait);
        }
        private void OnMeasurementEnded(object? sender, IMC2DataReadyEventArgs eventArgs)
        {
            SendPossibleProgressData(eventArgs);
            
            // Make extra sure the isBothActive does not hang around, messing up later measurements
            isBothActive.Value = false; 
            
            // The eventArgs can be sent as is, the values have changed but that is included
            MeasurementEnded?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// suppress true selects mcmNormal and false selects mcmForceCalib. The MeasurementMode
        /// result is ignored, and only the SuppressEqualization result is checked.
        /// </summary>
        public IMC2RetParam SuppressEqualization(bool suppress)
        {
            imcClient.MeasurementMode(
                suppress ? TMeasurementCalibrationMode.mcmNormal : TMeasurementCalibrationMode.mcmForceCalib);
            
            var result = imcClient.SuppressEqualization(suppress);        
            HandleResult(result, errorType: IMCErrorType.IMC2InitialImcError);
            return result;
        }
        /// <summary>
        /// Attach-once pattern: exactly one OnEqualizationEnded handler remains, as in
        /// StartMeasurement.
        /// </summary>
        public IMC2RetParam StartEqualization(MeasurementConditions conditions)
        {
            imcClient.EqualizationEnded -= OnSideEqualizationEnded;
            imcClient.EqualizationEnded -= OnEqualizationEnded;
            imcClient.EqualizationEnded += OnEqualizationEnded;
            
            measurementConditions = conditions;
            IMC2RetParam result = imcClient.SetMeasurementConditions(ref measurementConditions);

            // Unlike StartMeasurement, every other outcome splits, including an error, and there
            // is no check that both sides were requested and no negotiation. The server-returned
            // conditions are reused with Side set to left.
            if (result != IMC2RetParam.IMC2Error && conditions.Side == measurementConditions.Side)
            {
                return imcClient.PerformEqualization(PerformEqualizationParameter
                    .PerformInSituCalibrationIsDisabled);
            }
            
            // Split the measurement in two separate calibrations
            imcClient.EqualizationEnded -= OnEqualizationEnded;
            imcClient.EqualizationEnded += OnSideEqualizationEnded;
            measurementConditions.Side = TSide.tsLeftSide;
            result = imcClient.SetMeasurementConditions(ref measurementConditions);

            if (result == IMC2RetParam.IMC2Error)
            {
                return result;
            }

            // The flag is set only after the left-side set succeeds, so an early error return
            // leaves it false.
            isBothActive.Value = true;
            result = imcClient.PerformEqualization(
                PerformEqualizationParameter.PerformInSituCalibrationIsDisabled);
            return result;
        }

        /// <summary>
        /// Mirrors OnSideMeasurementEnded: swap back, forward if cancelled, otherwise equalize the
        /// right side and report an Error status only if that start fails.
        /// </summary>
        private void OnSideEqualizationEnded(object? sender, IMC2DataReadyEventArgs eventArgs)
        {
            imcClient.EqualizationEnded -= OnSideEqualizationEnded;
            imcClient.EqualizationEnded += OnEqualizationEnded;
            
            if (!isBothActive.Value && EqualizationEnded is not null)
            {
                EqualizationEnded(this, eventArgs);
                return;
            }
            
            // Set headphone to the right side and start the equalization
            measurementConditions.Side = TSide.tsRightSide;
            imcClient.SetMeasurementConditions(ref measurementConditions);
            var result = imcClient.PerformEqualization(
                PerformEqualizationParameter.PerformInSituCalibrationIsDisabled);
            if (result != IMC2RetParam.Success && EqualizationEnded is not null)
            {
                eventArgs.Status = IMC2RetParam.Error;
                EqualizationEnded(this, eventArgs);
            }
        }
        public IMC2RetParam SetMaxSoundLevel(SoundLevel maxSpl)
        {
            // Boxed because the client takes an object by ref. Anything the client writes back
            // into the box is not read.
            object boxedMaxSpl = maxSpl;
            return imcClient.SetMaxSoundLevel(ref boxedMaxSpl);
        }

        public IMC2RetParam StopEqualization()
        {
            isBothActive.Value = false;
            return imcClient.StopMeasurement(StopMeasurementParameter.StopEqualization);
        }

        /// <summary>
        /// These GetC* queries report any result other than Success or PerformingAllCommands
        /// through ErrorOccurred as a custom command error, and still return data and result to the
        /// caller.
        /// </summary>
        public IMC2RetParam GetCSignals(out object data)
        {
            IMC2RetParam result = imcClient.GetCSignals(out data);            
            HandleResult(result, errorType: IMCErrorType.IMC2CustomCommandError);            
            return result;
        }
        
        public IMC2RetParam GetCCouplerCodes(out object data)
        {
            IMC2RetParam result = imcClient.GetCCouplerCodes(out data);            
            HandleResult(result, errorType: IMCErrorType.IMC2CustomCommandError);
            return result;
        }

        public IMC2RetParam GetCMeasTypes(out object data)
        {            
            IMC2RetParam result = imcClient.GetCMeasTypes(out data);            
            HandleResult(result, errorType: IMCErrorType.IMC2CustomCommandError);
            return result;
        }
        public IMC2RetParam SendCustomCommand(string? inputDocument, out string? outputDocument)
        {
            // Unlike the GetC* queries, this call raises no ErrorOccurred. If the client leaves a
            // non-string in data, outputDocument is null.
            object? data = inputDocument;
            IMC2RetParam result = imcClient.SendCustomCommand(ref data);
            outputDocument = data as string;
            // Return result and outputDocument for the caller to resolve.
            return result;
        }

        public IMC2RetParam SetMeasurementEnviorment(PrepareSystem prepareSystemObject)
        {
            IMC2RetParam result = imcClient.PrepareSystem(prepareSystemObject);
            
            // A failed prepare stops the client, raises PrepareSystemFailed and detaches the
            // handlers, so Connected never fires for this attempt.
            if (result != IMC2RetParam.Success)
            {
                NotifyPrepareSystemFailed();
            }
            
            return result;
        }

        /// <summary> Sends the target curve to the server </summary>
        public IMC2RetParam SetTargetCurve(TargetCurve target)
        {
            return imcClient.SetTargetCurve(target);
        }

        private void OnEqualizationEnded(object? sender, IMC2DataReadyEventArgs eventArgs)
        {
            EqualizationEnded?.Invoke(this, eventArgs);
        }

        private void HandleResult(IMC2RetParam result, IMCErrorType errorType = IMCErrorType.IMC2CustomCommandError)
        {
            // Success and PerformingAllCommands both count as success. Every other value raises
            // ErrorOccurred.
            IMC2RetParam[] okResults = [IMC2RetParam.Success, IMC2RetParam.PerformingAllCommands];
            HandleResults(result, okResults, errorType);
        }

        private void HandleResults(IMC2RetParam result, IMC2RetParam[] okResults, IMCErrorType errorType = IMCErrorType.IMC2CustomCommandError)
        {
            if (okResults.Contains(result))
            {
                return;
            }
            // The error args carry only the error type and an empty status text, and no detail
            // from the client.
            IMC2ErrorDataEventArgs eventArgs = new IMC2ErrorDataEventArgs(new ErrorInfo()
                {ErrorType = errorType, StatusText = ""});
            ErrorOccurred?.Invoke(this, eventArgs);
        }

        private void OnDataReceived(object? sender, EventArgs eventArgs)
        {
            DataReceived?.Invoke(this, eventArgs);
        }
        private void OnExternalEvent(object? sender, IMC2DataReadyEventArgs eventArgs)
        {
            ExternalEvent?.Invoke(this, eventArgs);
        }
    }
}
