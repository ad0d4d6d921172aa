/*
 * Represcribes gain for speechmapping on the sides that need it and tells the UI to reload
 * instrument settings. Perform finds those sides, writes the represcribed units into the session
 * and commits, all in one transaction. The reload event is raised only after the commit, and only
 * when something was represcribed.
 */
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

internal class ConsiderReprescriptionSpeechmappingStep : IMeasurementStep
{
    private readonly Lazy<ISpeechmappingReprescribe> speechmappingReprescribe;
    private readonly Lazy<IFittingEngineEventBroker> eventBroker;
    private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
    private readonly Lazy<ISessionStorage> sessionStorage;
    private readonly Lazy<IActionQueue> actionQueue;
    private readonly string fittingSessionId;
    private readonly RemMeasurementConfiguration config;

    public ConsiderReprescriptionSpeechmappingStep(
        Lazy<ISpeechmappingReprescribe> speechmappingReprescribe,
        Lazy<IFittingEngineEventBroker> eventBroker,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IMeasurementDataAccessor> measurementDataAccessor,
        Lazy<IActionQueue> actionQueue,
        RemMeasurementConfiguration config,
        string fittingSessionId)
    {
        this.speechmappingReprescribe = speechmappingReprescribe;
        this.eventBroker = eventBroker;
        this.sessionStorage = sessionStorage;
        this.measurementDataAccessor = measurementDataAccessor;
        this.actionQueue = actionQueue;
        this.config = config;
        this.fittingSessionId = fittingSessionId;
    }

    public void Perform()
    {
        SessionData represcribedSession = null;
        SessionHelpers.CommitTransaction(
            sessionStorage, actionQueue, fittingSessionId,
            tx =>
            {
                // Only sides that both need represcription and are part of this measurement's
                // configuration are handled. For example, {Left, Right} intersected with {Left}
                // gives just Left.
                var sidesToReprescribe = measurementDataAccessor.Value.SidesToReprescribeForSpeechmapping(tx.Session)
                    .Intersect(config.Side)
                    .ToArray();

                if (sidesToReprescribe.Any())
                {
                    ReprescribeForSpeechmapping(tx.Session, sidesToReprescribe);
                    // Holding the session marks that represcription happened, and it supplies the
                    // session id for the event raised after the commit.
                    represcribedSession = tx.Session;
                }
            });

        if (represcribedSession != null)
        {
            eventBroker.Value.InstrumentSettingsRequerySuggested(represcribedSession.SessionId);
        }
    }

    /// <summary>
    /// Writes each represcribed unit directly into the session's program registers; the UI is told
    /// to reload instrument settings once the transaction has committed.
    /// </summary>
    private void ReprescribeForSpeechmapping(SessionData sessionData,  StrictSide[] sides)
    {
        foreach (var gainUnit in speechmappingReprescribe.Value.GetReprescribedGainUnits(sessionData, sides))
        {
            // Each unit is placed by side, then program id, then unit index within that program,
            // replacing the unit stored there.
            sessionData.HISystemConfiguration.HIProdRegs.Value(gainUnit.Side)[gainUnit.ProgramId].ProgramUnits[gainUnit.Index] = gainUnit.Unit;
        }
    }
}
