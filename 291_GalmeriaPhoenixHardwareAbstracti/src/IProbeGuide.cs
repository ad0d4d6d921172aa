/*
 * Separate service contract for the probe guide; only IsProbeGuideAvailable is request-reply,
 * while opening, closing, starting and stopping are one-way and return nothing.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [ServiceContract]
    public interface IProbeGuide
    {
        [OperationContract(IsOneWay=false)]
        bool IsProbeGuideAvailable(string clfsSessionId);

        [OperationContract(IsOneWay = true)]
        void OpenProbeGuide(string clfsSessionId, StrictSide side);

        [OperationContract(IsOneWay=true)]
        void CloseProbeGuide(string clfsSessionId);

        /// <summary>
        /// Takes one StrictSide; stopping takes only the session id.
        /// </summary>
        [OperationContract(IsOneWay=true)]
        void StartProbeGuideMeasurement(string clfsSessionId, StrictSide side);

        [OperationContract(IsOneWay=true)]
        void StopProbeGuideMeasurement(string clfsSessionId);
    }
}
