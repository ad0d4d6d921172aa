using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
// using Galmeria.Phoenix.CoreContracts.ProcessStateServiceContract;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

/// <summary>
/// The interface for the feedback indicator manager business logic.
/// </summary>
[ServiceContract]
public interface IFeedbackIndicatorManager
{
    /// <summary>
    /// Start the measurement of AF risk.
    /// </summary>
    /// <param name="fittingSessionId">
    /// The ID for the fitting session.
    /// </param>
    /// <param name="startAsPaused">
    /// Whether the subsystem should immediately go into pause state after it starts.
    /// Paused subsystems will return <see cref="FeedbackRiskState.Uncertain"/> as AF risk state.
    /// </param>
    [OperationContract(IsOneWay = true)]
    void StartRiskMeasurement(string fittingSessionId, bool startAsPaused);

    /// <summary>
    /// Stop the measurement of AF risk and reset the state of the feedback indicator manager.
    /// </summary>
    /// <param name="fittingSessionId">
    /// The ID for the fitting session.
    /// </param>
    /// <param name="side">
    /// The ear to process for.
    /// </param>
    [OperationContract(IsOneWay = true)]
    void StopRiskMeasurement(string fittingSessionId, StrictSide side);

    /// <summary>
    /// Set the pausing of active measurements and therefore updates of the risk data.
    /// </summary>
    /// <param name="fittingSessionId">
    /// The ID for the fitting session.
    /// </param>
    /// <param name="side">
    /// The ear to process for.
    /// </param>
    /// <param name="pause">
    /// Whether to pause or unpause the measurements.
    /// </param>
    [OperationContract(IsOneWay = true)]
    void SetPauseRiskMeasurement(string fittingSessionId, StrictSide side, bool pause);

    /// <summary>
    /// Has feedback risk been persisted on disk from a previous call to <see cref="StopRiskMeasurement" />
    /// in previous runs of the application.
    /// </summary>
    /// <param name="fittingSessionId">
    /// The ID for the fitting session to use.
    /// </param>
    /// <param name="side">
    /// The ear to process for.
    /// </param>
    [OperationContract]
    [SkipQueue]
    bool HasPersistedRisk(string fittingSessionId, StrictSide side);

    /// <summary>
    /// Clear the feedback risk that was stored persisted in between sessions.
    /// </summary>
    /// <param name="fittingSessionId">
    /// The ID for the fitting session to use.
    /// </param>
    /// <param name="side">
    /// The ear to process for.
    /// </param>
    [OperationContract]
    void ClearPersistedRisk(string fittingSessionId, StrictSide side);
}
