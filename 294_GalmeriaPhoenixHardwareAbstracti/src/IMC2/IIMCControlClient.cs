/*
 * Extends IIMCClient with measurement, calibration and equalization commands, each returning
 * IMC2RetParam. Events report curves, ends of activities, errors and heartbeats. Several methods
 * exchange data through a ref object, so the call can replace the object the caller holds.
 */
using System;
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    public interface IIMCControlClient : IIMCClient
    {

        IMC2RetParam GetUnaveragedData(ref object data);

        IMC2RetParam SetProtocolNo(IMC2CmdParamProtocolNo protocolNo);

        IMC2RetParam SetShowModule(ref object data);

        IMC2RetParam SetMeasurementConditions(ref MeasurementConditions measurementConditions);

        IMC2RetParam SetComment(String comment);

        IMC2RetParam MeasurementMode(TMeasurementCalibrationMode measurementCalibrationMode);
        IMC2RetParam GetTargetCurve(ref object data);

        IMC2RetParam SetTargetCurve(TargetCurve targetCurve);

        IMC2RetParam ClearCurve(ClearCurves clearCurves);

        IMC2RetParam ShowSide(TSide earSide);

        IMC2RetParam StartTubeCalibration(ProbeCalibration probeCalibration);

        /// <summary>
        /// Equalization can be suppressed here as a flag. PerformEqualization can also take the
        /// EqualizationSuppressed value.
        /// </summary>
        IMC2RetParam SuppressEqualization(bool suppress);

        IMC2RetParam PerformEqualization(PerformEqualizationParameter parameter);

        IMC2RetParam PrepareSystem(PrepareSystem prepareSystem);

        IMC2RetParam SetMaxSoundLevel(ref object data);

        /// <summary>
        /// Only a curve index is passed here; conditions have their own setter,
        /// SetMeasurementConditions.
        /// </summary>
        IMC2RetParam StartMeasurement(int index);

        /// <summary>
        /// This interface has no separate stop for tube calibration or equalization;
        /// StopMeasurementParameter has a member for each.
        /// </summary>
        IMC2RetParam StopMeasurement(StopMeasurementParameter parameter);

        IMC2RetParam StoreData();

        void Stop();

        event EventHandler<IMC2DataReadyEventArgs> NewCurveReady;

        event EventHandler<IMC2DataReadyEventArgs> MeasurementEnded;
        event EventHandler<IMC2DataReadyEventArgs> TubeCalibrationEnded;
        event EventHandler<IMC2DataReadyEventArgs> EqualizationEnded;
        event EventHandler<IMC2ErrorDataEventArgs> ErrorOccurred;
        event EventHandler<IMC2DataReadyEventArgs> PrepareSystemEnded;
        event EventHandler<EventArgs> ServerIsReady;
        event EventHandler<IMC2DataReadyEventArgs> HeartbeatOccurred;

        event EventHandler<EventArgs> DataReceived;

        /// <summary>
        /// These getters use out, unlike the ref getters above, so the caller supplies no object.
        /// </summary>
        IMC2RetParam GetCSignals(out object data);

        event EventHandler<IMC2DataReadyEventArgs> ExternalEvent;

        IMC2RetParam GetCCouplerCodes(out object data);
        IMC2RetParam GetCMeasTypes(out object data);

        /// <summary>
        /// The custom-command document travels as a ref object and can be replaced by the reply.
        /// </summary>
        IMC2RetParam SendCustomCommand(ref object data);

    }
}
