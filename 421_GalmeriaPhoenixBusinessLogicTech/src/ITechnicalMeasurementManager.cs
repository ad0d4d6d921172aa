using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.TechnicalMeasurementManager
{
    /// <summary>
    /// Puts an instrument side into a technical measurement mode and back to normal operation.
    /// </summary>
    [ServiceContract]
    public interface ITechnicalMeasurementManager
    {
        [OperationContract]
        void Initialize(string fittingSessionId, StrictSide side);

        [OperationContract]
        void Reset(string fittingSessionId, StrictSide side);

        [OperationContract]
        void PersistSetting(string fittingSessionId, StrictSide side, TechnicalMode setting);

        [OperationContract]
        TechnicalMode[] GetAvailableSettings(string fittingSessionId, StrictSide side);

        [OperationContract]
        TechnicalMode GetCurrentSetting(string fittingSessionId, StrictSide side);
    }
}
