using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Engine contract that keeps tinnitus noise output within regulatory limits and derives levels
    /// and wearing time from session data.
    /// </summary>
    public interface ITinnitusEngine
    {
        /// <summary>
        /// Aligns output of a program, based on regulatory limits.
        /// </summary>
        /// <param name="sessionData">The Phoenix session version of GenericSystemData</param>
        /// <param name="shapingLevel">Set of bandlevels</param>
        /// <param name="original">Original set of bandlevels</param>
        /// <param name="side">The current side to perform operations for</param>
        /// <param name="program">The ProgramNo for the operation</param>
        /// <param name="lowBand">The lower band limit for the operation</param>
        /// <param name="highBand">The higher band limit for the operation</param>
        /// <param name="decreaseWhenRegulatoryLimitExceeded">signals whether the algorithm should try to lower shapingLevel if levels are exceeded</param>
        bool LegalizeShapingLevel(SessionData sessionData, double[] shapingLevel, double[] original, StrictSide side, ProgramSlot program, int lowBand, int highBand, bool decreaseWhenRegulatoryLimitExceeded);

        /// <summary>
        /// Array form of LegalizeShapingLevel; the returned flags line up by index with the
        /// programs passed in.
        /// </summary>
        bool[] LegalizeShapingLevels(SessionData sessionData, double[][] shapingLevels, StrictSide side, ProgramSlot[] programs);

        double GetAWeightedOverallLevelFreeField(SessionData sessionData, StrictSide side, ProgramSlot program, bool atMaxVC);

        double GetValidatedUpperVCLimit(SessionData sessionData, StrictSide side, ProgramSlot program);

        /// <summary>
        /// Writes the limit into product registers and reports per ear whether the value changed.
        /// </summary>
        Sideable<bool> AdjustUpperVCLimit(SystemProdRegs prodRegs, StrictSide side, ProgramId program, double newValue);

        Sideable<bool> AdjustLowerVCLimit(SystemProdRegs prodRegs, StrictSide side, ProgramId program, double newValue);

        /// <summary>
        /// atMaxVC selects whether the estimate assumes the volume control at its upper limit.
        /// </summary>
        double GetMaxWearingTime(SessionData sessionData, StrictSide side, ProgramSlot program, bool atMaxVC);

        double GetEquivalentLevelInFreeField(SessionData sessionData, StrictSide side, ProgramSlot program, bool atMaxVC);

        double[] GetShapingLevelInSituOutput(SessionData sessionData, StrictSide side, ProgramSlot program);

        bool IsTinnitusSupportedByProgramTemplate(HipcConfiguration hipcConfig, string instrumentGeneration, string programTemplate);

        double GetLowestOverallLevel(SessionData sessionData, StrictSide side, ProgramSlot program);

        bool IsTinnitusConfigurable();

        bool IsTinnitusReadOnly();

        bool IsTinnitusEnabledForAnyProgram(HIProdRegs prodRegs);

        /// <summary>
        /// Applies the required corrections for the given sides; the result says what changed and
        /// whether to represcribe.
        /// </summary>
        TinnitusValidationResult PerformMandatoryAdjustment(SessionData sessionData, StrictSide[] sides);
    }
}
