using System.Collections.Generic;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface ISoftGainRule 
    {
        /// <summary>
        /// Gets the rationale that was used during the most recent call to <see cref="GetTrimmerValue"/>.
        /// </summary>
        IReadOnlyList<string> FittingRationale { get; }

        /// <summary>
        /// Updates FittingRationale as a side effect.
        /// </summary>
        string GetTrimmerValue(PersonalizationRule[] personalizationRules, HipcConfiguration instrumentId, ProgramSetup program,
            ProgramSetup p1Program);
    }
}
