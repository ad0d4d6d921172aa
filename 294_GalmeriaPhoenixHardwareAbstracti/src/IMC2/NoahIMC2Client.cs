using System;
using System.Threading.Tasks;
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;

#nullable enable

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    /// <summary>
    /// Commands the IMC 2 server and registers itself to perform callbacks from the server.
    /// IMC callback to Phoenix is by design hard to identify within the interprocess communication (IPC) mechanism. Object is associated
    /// to app domain it is relevant for and each app domain can only have one object of the given type associated. So, in case
    /// objects of the same type are associated within one app domain, further communication with just exception will cause unexpected behavior.
    /// Typical IMC C# sample app, started once without parent app domain and communication breaks
    /// object NoahIMC2Client - app id in process id 1230148449, app domain id 1, ...
    /// object NoahIMC2Server - app id in process id 1230148449, app domain id 1, ...
    /// Further instantiation of an app, and previously established communication will break object NoahIMC2Client
    /// object NoahIMC2Client - app id in process id 1270303296, app domain id 1, ...
    /// object NoahIMC2Client : Remoting object was disconnected. - Exception from HRESULT: 0x80131527
    /// object NoahIMC2Client : Remoting object was disconnected.
    /// </summary>
    public class NoahIMC2Client : MarshalByRefObject, Himsa.Noah.IMC.IIMCClient, IIMCControlClient, ILoggable
    {
        /// <summary>
        /// All commands and the calibration client share this one facade, so the server set in
        /// ServerReady is seen by both.
        /// </summary>
        private readonly NoahIMC2ServerFacade imcServerFacade;
        private readonly NoahIMC2CalibrationClient calibrationClient;


        /// <summary>
        /// The logger is optional; with null, logging through Logging is skipped and the facade
        /// gets no logger.
        /// </summary>
        public NoahIMC2Client(ILogging? logger = null)
        {
            Logging = logger?.CreateLogger<NoahIMC2Client>();
            imcServerFacade = new NoahIMC2ServerFacade(logger);
            calibrationClient = new NoahIMC2CalibrationClient(imcServerFacade);
        }


        /// <summary>
        /// Occurs when a calculated measurement curve is ready. This event is triggered after each averaging interval is 
        /// finished and in continuous measurements after each new calculated data from a new signal.
        /// </summary>
        public event EventHandler<IMC2DataReadyEventArgs>? NewCurveReady;


        public event EventHandler<IMC2DataReadyEventArgs>? MeasurementEnded;


        /// <summary>
        /// Occurs when the IMC device receives an error. In such case, event parameter will contain data with 
        /// error details. For certain errors, like: timeout, syntax error, load calibration error, or coupler tube error,
        /// program must issue a command to continue or stop the operation.
        /// </summary>
        public event EventHandler<IMC2ErrorDataEventArgs>? ErrorOccurred;


        public event EventHandler<IMC2DataReadyEventArgs>? PrepareSystemEnded;


        /// <summary>
        /// Occurs when the IMC device is connected to the host computer and is ready to execute commands.
        /// </summary>
        public event EventHandler<EventArgs>? ServerIsReady;


        public event EventHandler<IMC2DataReadyEventArgs>? TubeCalibrationEnded;


        public event EventHandler<IMC2DataReadyEventArgs>? EqualizationEnded;


        /// <summary>
        /// Occurs periodically when the heartbeat is on. The period of heartbeat is set by IMCSetHeartBeat command.
        /// </summary>
        public event EventHandler<IMC2DataReadyEventArgs>? HeartbeatOccurred;


        /// <summary>
        /// Controls and indicates if DataReady is only raised in response to a CODE1 command or if it can also be raised from external sources.
        /// Occurs when the user presses the Start key (Fit to Hear) or Stop key (to terminate measurement) on the IMC control unit. 
        /// Event arguments contains a code pressed: Start (1), Stop (-2).
        /// </summary>
        public event EventHandler<IMC2DataReadyEventArgs>? ExternalEvent;

        public event EventHandler<EventArgs>? DataReceived;


        /// <summary>
        /// Callback from the IMC server; DataReceived fires for every payload before it is sorted,
        /// even for types that are neither DataReady nor ErrorInfo.
        /// </summary>
        public void DataReady(object data)
        {
            ImcTrafficProbe.LogDataReady(this.Log(), data);

            DataReceived?.Invoke(this, EventArgs.Empty);

            if (data is DataReady dataReady)
            {
                HandleDataReady(dataReady);
            }
            else if (data is ErrorInfo errorInfo)
            {
                ErrorOccurred?.Invoke(this, new IMC2ErrorDataEventArgs(errorInfo));
            }
        }


        /// <summary>
        /// Maps the status to one event and raises it on the calling thread; an unknown status
        /// throws back into the server callback rather than being ignored.
        /// </summary>
        private void HandleDataReady(DataReady dataReady)
        {
            EventHandler<IMC2DataReadyEventArgs>? toCall = null;

            switch (dataReady.Status)
            {
                case DataReadyType.MeasurementEnded:
                    toCall = MeasurementEnded;
                    break;

                case DataReadyType.NewCurveReady:
                    toCall = NewCurveReady;
                    break;

                case DataReadyType.HeartbeatOccurred:
                    toCall = HeartbeatOccurred;
                    break;

                case DataReadyType.ExternalEvent:
                    toCall = ExternalEvent;
                    break;

                case DataReadyType.PrepareSystemEnded:
                    toCall = PrepareSystemEnded;
                    break;

                case DataReadyType.EqualizationEnded:
                    toCall = EqualizationEnded;
                    break;

                case DataReadyType.TubeCalibrationEnded:
                    toCall = TubeCalibrationEnded;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(dataReady), "Not handled DataReady.Status");
            }

            // Null when no handler is subscribed for that status, so the event is dropped without
            // error.
            toCall?.Invoke(this, new IMC2DataReadyEventArgs(dataReady));
        }


        /// <summary>
        /// A null server is logged and ignored, leaving the facade without a server so every
        /// command returns CommunicationFatal.
        /// </summary>
        public void ServerReady(ref object IIMCServer)
        {
            try
            {
                this.Log()
                    .Debug("ServerReady event received.");
                if (IIMCServer == null)
                {
                    this.Log().Error("IMC Server is null");
                    return;
                }

                NoahIMC2ServerFacade imcServerFacadeSharedObject = imcServerFacade;
                // If the object is not an IIMCServerEx the cast gives null and commands fail as
                // CommunicationFatal.
                imcServerFacadeSharedObject.SetIMC2Server(IIMCServer as IIMCServerEx);

                // Raised on a thread-pool thread so handlers that send commands do not block or
                // re-enter this callback.
                Task.Run(() => { ServerIsReady?.Invoke(this, EventArgs.Empty); });
            }
            catch (Exception ex)
            {
                this.Log()
                    .Warn("Exception occurred while handling server ready event: " + ex.Message);
            }
        }


        /// <summary>
        /// Not supported; always answers with a syntax error.
        /// </summary>
        public IMC2RetParam GetUnaveragedData(ref object data)
        {
            return IMC2RetParam.IMCErrorSyntax;
        }


        public IMC2RetParam GetTargetCurve(ref object data)
        {
            return IMC2RetParam.IMCErrorSyntax;
        }


        public IMC2RetParam SetMaxSoundLevel(ref object data)
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.MaxSoundLevel, ref data);
        }


        /// <summary>
        /// The out value starts as null and is filled by the server through the ref in SendCommand.
        /// </summary>
        public IMC2RetParam GetCSignals(out object data)
        {
            data = null!;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.GetCSignals, ref data);
        }


        public IMC2RetParam GetCCouplerCodes(out object data)
        {
            data = null!;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.GetCCouplerCodes, ref data);
        }


        public IMC2RetParam GetCMeasTypes(out object data)
        {
            data = null!;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.GetCMeasTypes, ref data);
        }


        public IMC2RetParam SetProtocolNo(IMC2CmdParamProtocolNo protocolNo)
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.ProtocolVersionNumber, (int)protocolNo);
        }


        public IMC2RetParam SetShowModule(ref object data)
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.ShowModule, ref data);
        }


        /// <summary>
        /// The device may rewrite the conditions it received (see
        /// MeasurementConditionsNegotiation), so the returned object replaces the caller's copy.
        /// </summary>
        public IMC2RetParam SetMeasurementConditions(ref MeasurementConditions measurementConditions)
        {
            object dataObj = measurementConditions;
            IMC2RetParam retParam = imcServerFacade.SendCommand((int)IMCCommandEnum.MeasConds, ref dataObj);
            measurementConditions = (MeasurementConditions)dataObj;
            return retParam;
        }


        public IMC2RetParam SetComment(string comment)
        {
            object data = comment;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.Comment, ref data);
        }


        public IMC2RetParam MeasurementMode(TMeasurementCalibrationMode measurementCalibrationMode)
        {
            object data = measurementCalibrationMode;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.Measurement, ref data);
        }


        public IMC2RetParam SetTargetCurve(TargetCurve targetCurve)
        {
            object data = targetCurve;
            // The target curve index travels as the integer parameter alongside the curve data.
            return imcServerFacade.SendCommand((int)IMCCommandEnum.Curve, ref data, targetCurve.TargetConditions.CurveIndex);
        }


        public IMC2RetParam ClearCurve(ClearCurves clearCurves)
        {
            object data = clearCurves;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.Curves, ref data);
        }


        public IMC2RetParam ShowSide(TSide earSide)
        {
            object data = earSide;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.ShowSide, ref data);
        }


        public IMC2RetParam StartTubeCalibration(ProbeCalibration probeCalibration)
        {
            return calibrationClient.StartTubeCalibration(probeCalibration);
        }


        public IMC2RetParam PerformEqualization(PerformEqualizationParameter parameter)
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.PerformEqualization, (int)parameter);
        }


        public IMC2RetParam PrepareSystem(PrepareSystem prepareSystem)
        {
            object data = prepareSystem;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.PrepareSystem, ref data);
        }


        public IMC2RetParam StartMeasurement(int index)
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.MeasurementStart, index);
        }


        public IMC2RetParam StoreData()
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.StoreData);
        }


        public IMC2RetParam StopMeasurement(StopMeasurementParameter parameter)
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.MeasurementStop, (int)parameter);
        }


        public IMC2RetParam SuppressEqualization(bool suppress)
        {
            // True maps to EqualizationSuppressed, false to EqualizationNormal.
            int param = suppress ? (int)PerformEqualizationParameter.EqualizationSuppressed : (int)PerformEqualizationParameter.EqualizationNormal;
            return imcServerFacade.SendCommand((int)IMCCommandEnum.SuppressEqualization, param);
        }


        public IMC2RetParam SendCustomCommand(ref object data)
        {
            return imcServerFacade.SendCommand((int)IMCCommandEnum.CustomCommands, ref data);
        }


        public void Stop()
        {
            imcServerFacade.Stop();
        }
        
        /// <summary>
        /// This is obsolete in .Net Core
        /// </summary>
        /// <returns>null to allow eternal life</returns>
        [Obsolete("This is obsolete in .Net Core")]
        public override object InitializeLifetimeService()
        {
            // null to allow eternal life
            return null!;
        }

        public ILogging? Logging { get; }
    }
}
