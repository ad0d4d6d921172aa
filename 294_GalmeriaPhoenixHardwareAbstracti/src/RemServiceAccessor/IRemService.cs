using Himsa.Noah.IMC;
using System.Collections.Generic;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor
{
    /// <summary>
    /// Interface to be implemented by a class to be exposed to the service consumers. 
    /// This interface defines all operations that are defined in IMC2 interface.
    /// </summary>
    /// <remarks>
    /// Throws RemSystemManagerException if invocation fails for some reason. 
    /// Use GetOperationContext().Channel.State to get detailed error status of the channel.
    /// </remarks>
    public interface IRemService
    {
        /// <summary>
        /// Declare direct access to IIMCClient. 
        /// </summary>
        IIMCClient ImcClient { get; }

        /// <summary>
        /// All methods here throw RemSystemManagerException when the call fails.
        /// </summary>
        void Disconnect();
        void StoreData();
        /// <summary>
        /// Sides are passed as a collection, so one call can act on several ears.
        /// </summary>
        void StartTubeCalibration(IEnumerable<StrictSide> side);
        void StartEqualization(IEnumerable<StrictSide> side, RemActivityType remActivityType, MeasurementEnvironment measurementEnvironment, int inputLevel, SignalType signal, int duration);
        /// <summary>
        /// Vocal effort defaults to Normal when not given.
        /// </summary>
        void StartMeasurement(IEnumerable<StrictSide> side, RemActivityType remActivityType, MeasurementEnvironment measurementEnvironment, int inputLevel, int measurementCurveIndex, SignalType signal, int duration, VocalEffort vocalEffort = VocalEffort.Normal);
        void StopTubeCalibration();
        void StopEqualization();
        void StopMeasurement();
        void Subscribe(IRemServiceCallback callbacks);
        void SetMaxSoundlevel(IEnumerable<StrictSide> sides, Spectrum levels);
        void SetMeasurementEnvironment(MeasurementEnvironment measurementEnvironment);
        void SendPrescriptionDataToRem(RemSetPrescriptionData prescriptionData);
        void ShowModule();
        void SendTargetDataToRem(RemSetTargetData targetData);
        /// <summary>
        /// Returns a string array as the Discovery reply.
        /// </summary>
        string[] Discovery();
        RemSignalProperties[] GetCSignals();
        RemCouplerType[] GetCCouplerCodes();
        RemMeasurementType[] GetCMeasTypes();
        RemTargetInfo GetRemTargetInfo();
        RemTarget GetRemTarget(RemTargetParameters remTargetParameters);
        void SetTargetCurve(Himsa.IMC2.DataDefinitions.TargetCurve target);
        /// <summary>
        /// Calibration comes back per side.
        /// </summary>
        Sideable<RemCalibration> RequestCalibration();
        /// <summary>
        /// Probe guide calls are made in this order: prepare (which returns the config), start for
        /// one side, stop, then close.
        /// </summary>
        public ProbeGuideConfig PrepareProbeGuide();
        public void StartProbeGuide(StrictSide side);
        public void StopProbeGuide();
        public void CloseProbeGuide();
    }
}
