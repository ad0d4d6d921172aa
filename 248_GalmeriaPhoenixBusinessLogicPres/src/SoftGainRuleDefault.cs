/*
 * Supplies the fallback soft-gain rule. It registers under the rationale name Default and returns
 * the trimmer value "0" for every input, and PrescribeSoftGainTrimmer picks it when no rule lists
 * the program's rationale.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(ISoftGainRule), IsSingleton = true)]
    internal class SoftGainRuleDefault : ISoftGainRule
    {
        public IReadOnlyList<string> FittingRationale { get; } = new[] {"Default"};

        public string GetTrimmerValue(PersonalizationRule[] personalizationRules, HipcConfiguration instrumentId, ProgramSetup program,
            ProgramSetup p1Program)
        {
            return "0";
        }
    }
}
