/*
 * Declares the AutoFit engine: per-side curve and calibration queries over a SessionData, removal
 * of a Reag correction, and spectrum post-processing by a ProcessingMethod. A second interface
 * yields represcribed gain units for several sides in one call.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public interface IAutoFitEngine
    {
        AcousticalSignal GetTubeCalibration(SessionData sessionData, StrictSide side);

        AutoFitCurve GetUnaidedCurve(SessionData sessionData, StrictSide side);

        AutoFitCurve GetSessionUnaidedCurve(SessionData sessionData, StrictSide side);

        /// <summary>
        /// The side comes from the definition rather than from a separate argument.
        /// </summary>
        AutoFitCurve[] GetAidedInsertionGainCurves(SessionData sessionData, AutoFitCurveDefinition autoFitCurveDefinition);

        AutoFitCurve[] GetAidedSpeechmappingCurves(SessionData sessionData, AutoFitCurveDefinition autoFitCurveDefinition);

        AutoFitCurve[] GetRemTargets(SessionData sessionData, StrictSide side, int stimulus);

        void RemoveReagCorrection(SessionData sessionData, StrictSide side);

        Spectrum PostProcessingCurve(Spectrum spectrum, ProcessingMethod processingMethod);
    }

    public interface ISpeechmappingReprescribe
    {
        IEnumerable<GainUnit> GetReprescribedGainUnits(SessionData sessionData, StrictSide[] sides);
    }
}
