/*
 * WCF contract of notifications about a device session. Every operation is one-way, so the sender
 * does not wait for the handler and gets no fault back. All carry clfsSessionId except the two
 * network-address results at the end, which, like TestNetworkAddressForDevice in the manager
 * contract, have no session and are marked SkipQueue. Many come in pairs, such as started and
 * finished or opened and closed.
 */
using System;
using System.Net;
using System.ServiceModel;
// ReSharper disable UnusedMemberInSuper.Global

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [ServiceContract]
    public interface IDeviceCallback
    {
        [OperationContract(IsOneWay = true)]
        void ProgressChanged(string clfsSessionId, int progress);

        /// <summary>
        /// The curves are typed as MeasurementBase, so the declared type holds spectra and SII
        /// values but not the target and threshold spectra MeasurementOutput adds.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void LiveProgressCurvesChanged(string clfsSessionId, MeasurementBase[] progress);

        [OperationContract(IsOneWay = true)]
        void ConnectionChanged(string clfsSessionId, ConnectionState connectionState);

        /// <summary>
        /// Carries a MeasurementComposition, the type StartMeasurement takes, with the output
        /// curves and a DeviceSetup whose settings arrive as text.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MeasurementFinished(string clfsSessionId, MeasurementComposition measurementComposition,     MeasurementOutput[] measurements, DeviceSetup deviceSetup);

        [OperationContract(IsOneWay = true)]
        void MuteInstrument(string clfsSessionId, StrictSide side, Action callback);

        [OperationContract(IsOneWay = true)]
        void UnmuteInstrument(string clfsSessionId, StrictSide side, Action callback);

        [OperationContract(IsOneWay = true)]
        void MeasurementStopped(string clfsSessionId);

        [OperationContract(IsOneWay = true)]
        void MeasurementStarted(string clfsSessionId);

        [OperationContract(IsOneWay = true)]
        void EqualizeStarted(string clfsSessionId);

        [OperationContract(IsOneWay = true)]
        void EqualizeFinished(string clfsSessionId);

        /// <summary>
        /// The ExecutionResult holds a numeric ExecutionResultValue code and optional ErrorDetails
        /// text.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceErrorOccurred(string clfsSessionId, ExecutionResult executionResult);

        [OperationContract(IsOneWay = true)]
        void TargetsCalculated(string clfsSessionId, MeasurementOutput[] results);        

        [OperationContract(IsOneWay = true)]
        void AudiometricDataCalculated(string clfsSessionId, MeasurementOutput[] results);

        [OperationContract(IsOneWay = true)]
        void DeviceConfigurationChanged(string clfsSessionId);

        /// <summary>
        /// Names the mode and lists the sides as a StrictSide array.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceUncalibrated(string clfsSessionId, MeasurementMode mode, StrictSide[] uncalibratedSides);

        [OperationContract(IsOneWay = true)]
        void DeviceConfigurationRequired(string clfsSessionId);

        [OperationContract(IsOneWay = true)] 
        void BinauralSoundFieldAssistRequired(string clfsSessionId);

        [OperationContract(IsOneWay = true)] 
        void BinauralSoundFieldAssistPerformed(string clfsSessionId);

        [OperationContract(IsOneWay = true)] 
        void ProbeGuideOpened(string clfsSessionId);

        [OperationContract(IsOneWay = true)]
        void ProbeGuideClosed(string clfsSessionId);

        [OperationContract(IsOneWay = true)]
        void StopProbeGuideMeasurementStatusChanged(string clfsSessionId, bool waitingForOperationFinish);

        /// <summary>
        /// One measuring flag per side.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ProbeGuideMeasurementStatusChanged(string clfsSessionId, Sideable<bool> isMeasuring);
        
        [SkipQueue] [OperationContract(IsOneWay = true)] 
        void NetworkAddressTestCompleted(UriHostNameType inputAddrType, string inputAddr);
        
        /// <summary>
        /// Echoes the input and its UriHostNameType and adds the System.Net IPHostEntry, which
        /// holds the host name, aliases and addresses found for it.
        /// </summary>
        [SkipQueue] [OperationContract(IsOneWay = true)] 
        void NetworkAddressTestDeviceFound(UriHostNameType inputAddrType, string inputAddr, IPHostEntry resultHostEntry);
    }
}
