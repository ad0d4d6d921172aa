/*
 * WCF service contract for driving a measuring device through sessions; every operation but the
 * network test takes the session's clfsSessionId string. One-way operations, such as Connect and
 * StartMeasurement, return nothing and bring no fault back to the caller, while the request-reply
 * ones block until the service answers. The arrays returned describe what the device offers:
 * rationales, stimuli per mode, and levels.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [ServiceContract]
    public interface IClfsDeviceManager
    {
        /// <summary>
        /// Takes a host name or address with no session id, the only operation here that does.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [SkipQueue] void TestNetworkAddressForDevice(string hostnameOrAddress);
        
        [OperationContract(IsOneWay = true)]
        void OpenSession(string clfsSessionId);
        
        [OperationContract(IsOneWay = true)]
        void Connect(string clfsSessionId, LaunchConfiguration launchConfig);

        [OperationContract(IsOneWay = true)] 
        void Disconnect(string clfsSessionId);

        [OperationContract(IsOneWay = true)]
        void CloseSession(string clfsSessionId);

        [OperationContract] Rationale[] GetMeasurementRationales(string clfsSessionId);

        [OperationContract] MeasurementStimulus[] GetMeasurementStimuli(string clfsSessionId);

        [OperationContract(IsOneWay = true)] 
        void StartMeasurement(string clfsSessionId, MeasurementComposition measurementComposition);
        [OperationContract]
        bool IsMeasuring(string clfsSessionId, StrictSide side);

        /// <summary>
        /// Request-reply, unlike the one-way StartMeasurement, so the caller waits until the
        /// service returns.
        /// </summary>
        [OperationContract]
        void StopMeasurement(string clfsSessionId);

        /// <summary>
        /// The levels depend on the mode and stimulus given, the same pair GetMeasurementStimuli
        /// reports.
        /// </summary>
        [OperationContract]
        Level[] GetMeasurementLevels(string clfsSessionId, MeasurementMode mode, StimulusId stimulusId);

        [OperationContract]
        MeasurementMode GetMeasurementMode(string clfsSessionId);

        [OperationContract]
        MeasurementOutput[] GetMeasurementOutputs(string clfsSessionId);

        [OperationContract]
        bool CanStopMeasurement(string clfsSessionId);

        [OperationContract]
        bool CanStartMeasurement(string clfsSessionId);

        [OperationContract]
        void Retry(string clfsSessionId);
        
        [OperationContract]
        Device GetDeviceInfo(string clfsSessionId);

        [OperationContract]
        RECD GetMeasuredRecd(string clfsSessionId, StrictSide side);

        [OperationContract]
        void SetDeviceConfiguration(string clfsSessionId, DeviceConfiguration deviceSetup);

        [OperationContract(IsOneWay = true)]
        void SkipBinauralSoundFieldAssist(string clfsSessionId);
    }
}
