/*
 * Declares a WCF service contract for one device link per fitting session, covering session and
 * connection setup, device configuration, measurement start and stop, and applying or discarding
 * gain. Each operation except the network test takes the fitting session id as its first argument.
 * Commands are one-way and return nothing, while every request-reply query is also marked
 * SkipQueue. The bool checks such as CanStartMeasurement, CanApplyGain and CanDiscardGain sit
 * beside the one-way commands of matching name. CS1591 (missing XML comment on a public member) is
 * switched off here and restored after the namespace.
 */
#pragma warning disable 1591
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    using System.ServiceModel;
    using Galmeria.Phoenix;

    /// <summary>
    /// Only members that carry OperationContract are exposed as operations of this contract,
    /// including those it inherits.
    /// </summary>
    [ServiceContract]
    public interface IClfsManager : ISiiDataProvider
    {
        /// <summary>
        /// A one-way call returns to the client once the message is sent, and no result or fault
        /// comes back, so the method must return void. This is the only operation without a fitting
        /// session id, and its ContextResolver attribute supplies a fixed context string instead.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "Verifit_dummy_context")]
        void TestNetworkAddressForDevice(string hostnameOrAddress);

        [OperationContract(IsOneWay = true)]
        void OpenSession(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void CloseSession(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void Connect(string fittingSessionId, VerifitDeviceConfiguration remModuleConfiguration);

        [OperationContract(IsOneWay = true)]
        void Disconnect(string fittingSessionId);

        /// <summary>
        /// Request-reply operation: the caller waits for the returned value.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        Rationale[] GetRationales(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        DeviceInfo GetDeviceInfo(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void SetDeviceSetup(string fittingSessionId, VerifitConfiguration verifitConfiguration);

        [OperationContract]
        [SkipQueue]
        MeasurementStimuli[] GetMeasurementStimuli(string fittingSessionId);

        /// <summary>
        /// FrequencySpectrumLevel and SoundPressureLevel are aliases of Automatic (0) and Manual
        /// (1), so either name passes the same MeasurementType value here.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        Level[] GetLevels(string fittingSessionId, MeasurementMethod method, Stimulus stimulus, MeasurementType measurementType);

        [OperationContract]
        [SkipQueue]
        Level[] GetSimulationLevels(string fittingSessionId, MeasurementType measurementType);

        [OperationContract]
        [SkipQueue]
        RECDSource[] GetRECDSources(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        RECDSource GetDefaultRECDSource(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        bool CanStartMeasurement(string fittingSessionId, StrictSide side, MeasurementType type);

        [OperationContract]
        [SkipQueue]
        bool CanStopMeasurement(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void StartMeasurement(string fittingSessionId, MeasurementConfiguration configuration);

        [OperationContract(IsOneWay = true)]
        void StopMeasurement(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        bool CanApplyGain(string fittingSessionId, StrictSide side);

        /// <summary>
        /// The check takes one side but the command takes an array of sides. Because the command is
        /// one-way, a refusal is not reported to the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ApplyGain(string fittingSessionId, StrictSide[] sides);

        [OperationContract]
        [SkipQueue]
        MeasurementMethod[] GetMeasurementMethods(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        bool CanDiscardGain(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void DiscardGain(string fittingSessionId, StrictSide[] sides);

        [OperationContract]
        [SkipQueue]
        Sideable<VerifitSpectrum[]> GetAudiograms(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        VerifitMeasurementResult[] GetMeasurementResult(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void Retry(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void ResumeAutomaticAdjustment(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        VerifitPrintData GetPrintData(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        bool IsMeasuring(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void SkipBinauralSoundFieldAssist(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        bool IsInHisSimulationMode(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void FinishVerifitLink(string fittingSessionId);
    }
}
#pragma warning restore 1591
