/*
 * WCF callback contract that reports in-situ audiometry measurement status changes, keyed by
 * medium session id and port.
 */
using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometry;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [ServiceContract]
    public interface IInSituAudiometryCallbackFacade
    {
        [OperationContract]
        void StatusChanged(string mediumSessionId, string port, MeasurementStatus state);
    }
}
