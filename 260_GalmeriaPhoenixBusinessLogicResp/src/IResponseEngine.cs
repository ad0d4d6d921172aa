/*
 * Computes arrays of acoustical curves for one side and program slot of a session, as gain, output
 * or input-output responses, each for a curve type, environment and broadband grid.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    public interface IResponseEngine
    {
        /// <summary>
        /// Unless the caller passes other values, isInsertionGain is false and applySmoothing is
        /// true.
        /// </summary>
        AcousticalCurve[] GetGainResponse(SessionData sessionData, SignalDefinition[] signalDefinition, CurveType curveType, SimulationEnvironmentType environmentType, BroadbandGrid broadbandGrid, StrictSide side, ProgramSlot program, bool isInsertionGain = false, bool applySmoothing = true);

        /// <summary>
        /// Also takes the acoustical unit for the returned output curves.
        /// </summary>
        AcousticalCurve[] GetOutputResponse(SessionData sessionData, SignalDefinition[] signalDefinition, CurveType curveType, SimulationEnvironmentType environmentType, BroadbandGrid broadbandGrid, StrictSide side, ProgramSlot program, AcousticalUnit acousticalUnit, bool applySmoothing = true);
       
        /// <summary>
        /// Takes explicit frequencies, one stimulus type and an incident angle in place of the
        /// signal definitions the other two methods use.
        /// </summary>
        AcousticalCurve[] GetInputOutputResponse(SessionData sessionData, double[] frequencies, StimuliType stimuliType, FreeFieldAngle stimuliIncidentAngle, CurveType curveType, SimulationEnvironmentType environmentType, BroadbandGrid broadbandGrid, StrictSide side, ProgramSlot program, AcousticalUnit acousticalUnit, bool applySmoothing = true);
    }
}
