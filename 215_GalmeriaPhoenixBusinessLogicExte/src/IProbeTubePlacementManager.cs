/*
 * Declares a WCF contract for a probe guide, keyed by fitting session id. It has one request-reply
 * availability query marked SkipQueue, plus one-way commands to open or close the guide and to
 * start a measurement on one side or stop it.
 */
#pragma warning disable 1591
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    using System.ServiceModel;
    using Galmeria.Phoenix;

    [ServiceContract]
    public interface IProbeTubePlacementManager
    {
        [OperationContract]
        [SkipQueue]
        bool IsProbeGuideAvailable(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void OpenProbeGuide(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void CloseProbeGuide(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void StartProbeGuideMeasurement(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void StopProbeGuideMeasurement(string fittingSessionId);
    }
}
#pragma warning restore 1591
