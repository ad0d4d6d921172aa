/*
 * Holds shared state for a measurement run: measurement and programming holders, a read-only
 * cancel flag, a settable mute flag, and a reset.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IMeasurementContext
    {
        IExecutionHolder MeasurementAutoResetEvent { get; }
        IExecutionHolder ProgrammingAutoResetEvent { get; }
        bool ShouldMeasurementBeCanceled { get; }
        bool IsAffectingMuteState { get; set; }

        void ResetInternalFlags();
    }
}
