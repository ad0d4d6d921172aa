/*
 * Builds measurement steps. Initialize receives the session ids, configuration and shared
 * IMeasurementContext, and the Create methods take no arguments apart from a MeasurementType for
 * the measure step. Each Create method returns an IMeasurementStep that a caller runs through
 * Perform.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IStepFactory
    {
        void Initialize(string fittingSessionId,
             string remSessionId,
             RemMeasurementConfiguration config,
             IMeasurementContext measurementContext);

        IMeasurementStep CreateConsiderReprescriptionStep();
        IMeasurementStep CreateEqualizationStep();
        IMeasurementStep CreateLogAfterMeasurement();
        IMeasurementStep CreateMuteInstrumentStep();
        IMeasurementStep CreatePerformGainAdjustment();
        IMeasurementStep CreatePerformMeasurementStep(MeasurementType type);
        IMeasurementStep CreateSessionDataForAutomaticMeasurement();
        IMeasurementStep CreateUnmuteInstrumentStep();
        IMeasurementStep CreatePrepareMeasurementStep();
        IMeasurementStep CreatePrepareSessionStateForAidedMeasurementStep();
    }
}
