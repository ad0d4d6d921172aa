/*
 * Default brightness rule that prescribes nothing: GetRule returns null, GetTrimmerValue returns
 * "0" whatever its inputs, and FittingRationale is a fixed one-element list holding "Default".
 */
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IBrightnessRule), IsSingleton = true)]
    internal class BrightnessRuleDefault : IBrightnessRule
    {
        public BrightnessRule GetRule(PersonalizationRule[] personalizationRules)
        {
            return null;
        }

        public string GetTrimmerValue(PersonalizationRule[] personalizationRules, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup p1Program)
        {
            return "0";
        }

        public IReadOnlyList<string> FittingRationale { get; } = new[] { "Default" };
    }
}
