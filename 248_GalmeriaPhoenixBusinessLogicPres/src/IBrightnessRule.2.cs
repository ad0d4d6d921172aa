using System.Collections.Generic;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IBrightnessRule 
    {
        /// <summary>
        /// Gets the rationale that was used during the most recent call to <see cref="GetRule"/>.
        /// </summary>
        IReadOnlyList<string> FittingRationale { get; }

        /// <summary>
        /// Calling this also updates FittingRationale, so read that property right after the call.
        /// </summary>
        BrightnessRule GetRule(PersonalizationRule[] personalizationRules);

        string GetTrimmerValue(PersonalizationRule[] personalizationRules, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup p1Program);
    }
}
