/*
 * Contract for a brightness rule: derive a BrightnessRule from personalization rules, compute a
 * trimmer value string for a program, and expose fitting rationale names.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface IBrightnessRule
    {
        BrightnessRule GetRule(PersonalizationRule[] personalizationRules);

        string GetTrimmerValue(PersonalizationRule[] personalizationRules, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup p1Program);

        IReadOnlyList<string> FittingRationale { get; }
    }
}
