using System;
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    /// <summary>
    /// The IIMC2Service interface provides methods and events 
    /// to communicate with IMC2 (Integrated Measurement Control) version 2.
    /// 
    /// In most cases the IIMC2Service will be used by the IIMC2ServiceWrapper that provides 
    /// also methods that are not covered by the IIMC2Service. 
    /// </summary>
    public interface IIMC2Service
    {
        /// <summary>
        /// Lifecycle events of the IMC2 connection and of system preparation.
        /// </summary>
        event EventHandler ServerIsReady;
        event EventHandler Connected;
        event EventHandler Disconnected;
        event EventHandler PrepareSystemFailed;

        /// <summary>
        /// Indicates that a heartbeat of the REM system is received. 
        /// This event is received in normal intervals, for the moment every second. 
        /// The communication between REM PC and Phoenix PC is alive.
        /// </summary>
        event EventHandler<IMC2DataReadyEventArgs> HeartbeatOccurred;

        /// <summary>
        /// Progress and end events carry IMC2 data, so a subscriber can read results as they
        /// arrive.
        /// </summary>
        event EventHandler<IMC2DataReadyEventArgs> Progressing;

        event EventHandler<IMC2DataReadyEventArgs> TubeCalibrationEnded;

        event EventHandler<IMC2DataReadyEventArgs> EqualizationEnded;

        event EventHandler<IMC2DataReadyEventArgs> MeasurementEnded;

        event EventHandler<IMC2DataReadyEventArgs> ExternalEvent;

        /// <summary>
        /// Errors arrive as events, separate from the IMC2RetParam that each call returns.
        /// </summary>
        event EventHandler<IMC2ErrorDataEventArgs> ErrorOccurred;

        event EventHandler<EventArgs> DataReceived;

        /// <summary>
        /// Exposes the underlying client for calls this interface does not wrap.
        /// </summary>
        IIMCClient ImcClient { get; }
        void Connect();
        void Disconnect();
        IMC2RetParam ShowModule();
        IMC2RetParam StoreData();
        IMC2RetParam StartTubeCalibration(TSide side);
        IMC2RetParam StopTubeCalibration();
        /// <summary>
        /// The curve index picks which measurement curve slot is used.
        /// </summary>
        IMC2RetParam StartMeasurement(MeasurementConditions conditions, int measurementCurveIndex);
        IMC2RetParam StopMeasurement();
        IMC2RetParam SuppressEqualization(bool suppress);
        IMC2RetParam StartEqualization(MeasurementConditions conditions);
        IMC2RetParam StopEqualization();
        IMC2RetParam SetMaxSoundLevel(SoundLevel maxSpl);
        /// <summary>
        /// These getters return the available signals, coupler codes and measurement types through
        /// untyped out parameters.
        /// </summary>
        IMC2RetParam GetCSignals(out object data);
        IMC2RetParam GetCCouplerCodes(out object data);
        IMC2RetParam GetCMeasTypes(out object data);

        /// <summary>
        /// Sends a JSON request document and returns the reply document from the REM system.
        /// </summary>
        IMC2RetParam SendCustomCommand(string inputDocument, out string outputDocument);

        /// <summary>
        /// The method name is spelled this way, so callers must use this exact spelling.
        /// </summary>
        IMC2RetParam SetMeasurementEnviorment(PrepareSystem prepareSystemObject);
        
        IMC2RetParam SetTargetCurve(TargetCurve target);
    }
}
