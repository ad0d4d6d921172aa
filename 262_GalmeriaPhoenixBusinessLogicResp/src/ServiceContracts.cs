namespace Galmeria.Phoenix.BusinessLogic.ResponseManager;

using System.ServiceModel;

[ServiceContract]
public interface IAggregatedResponseValues
{
    /// <summary>
    /// Each operation here carries SkipQueue.
    /// </summary>
    [SkipQueue]
    [OperationContract]
    Sideable<FittedOSPL90> GetFittedOSPL90(string fittingSessionId, StrictSide[] sides);
}

[ServiceContract]
public interface IResponseManager
{
    [SkipQueue]
    [OperationContract]
    ResponseCurve[] GetResponse(string fittingSessionId, ResponseDefinition[] responseDefinition, bool applySmoothing = true);

    /// <summary>
    /// Do not use. This is here for legacy. It will get the supported response curves of both ears combined.
    /// </summary>
    [SkipQueue]
    [OperationContract]
    SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId);

    /// <summary>
    /// WCF needs distinct operation names for overloads, hence the explicit Name on each overload.
    /// </summary>
    [SkipQueue]
    [OperationContract(Name = "GetSupportedResponseCurves2")]
    SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId, StrictSide side);

    /// <summary>
    /// Narrows the supported curves to one side and one program slot.
    /// </summary>
    [SkipQueue]
    [OperationContract(Name = "GetSupportedResponseCurves3")]
    SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId, StrictSide side, ProgramSlot program);
}
