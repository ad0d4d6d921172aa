/*
 * Chooses the soft gain trimmer value for a program as a signed step string. GetTrimmerValue looks
 * up the single soft gain personalization rule and passes its state, or Neutral, to
 * PrescribeSoftGain. PrescribeSoftGain reads the program's PTM.SoftGainPrescription property from
 * the variability model. Depending on that property, the value comes from the rule state, from the
 * P1 program through one recursive call, or from the variant name configured for the program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(ISoftGainRule), IsSingleton = true)]
    class SoftGainRuleVACPlus : ISoftGainRule
    {
        private readonly Syrora.MpConfig.IQueryVariabilityModel variabilityModel;
        private readonly IQueryVariabilityModelUtility queryVariabilityModelUtility;

        /// <summary>
        /// Rationale keys exposed through ISoftGainRule for this rule.
        /// </summary>
        public IReadOnlyList<string> FittingRationale { get; } = new[]
        {
            "FVM.FittingRationale.VACPlus",
            "FVM.FittingRationale.DSESP"
        };

        [ImportingConstructor]
        public SoftGainRuleVACPlus(Syrora.MpConfig.IQueryVariabilityModel variabilityModel, IQueryVariabilityModelUtility queryVariabilityModelUtility)
        {
            this.variabilityModel = variabilityModel;
            this.queryVariabilityModelUtility = queryVariabilityModelUtility;
        }
        public string GetTrimmerValue(PersonalizationRule[] personalizationRules, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup p1Program)
        {
            var rule = GetRule(personalizationRules);

            // A null rule array or a missing rule yields Neutral, so the result is "0" whenever
            // the rule state decides the value.
            return PrescribeSoftGain(instrumentId, program, rule?.Value.State ?? SoftGainRuleState.PossibleStates.Neutral, p1Program);
        }

        private string PrescribeSoftGain(HipcConfiguration instrumentId,ProgramSetup program,SoftGainRuleState.PossibleStates state,ProgramSetup p1Program)
        {
            var hearingDeviceConfiguration = instrumentId.ToHearingDeviceConfiguration();
            // Both lookups matter: when the variation does not exist, the rule state decides,
            // whatever GetProperty returns.
            var hasProperty = queryVariabilityModelUtility.ExistsVariation(variabilityModel, instrumentId, program, "PTM.SoftGainPrescription");
            var property = variabilityModel.GetProperty(hearingDeviceConfiguration, program.ProgramTemplate, "PTM.SoftGainPrescription");
            // A null property defaults to SoftGainPrescription, so the configured variant is read.
            var prescriptionProperty = property?.GetProperty() ?? PTMProperty.SoftGainPrescription;
            if (!hasProperty || prescriptionProperty == PTMProperty.FollowSoftGainRule)
            {
                // Maps the rule state to a step, e.g. Raised gives "1"; a state missing from this
                // table throws KeyNotFoundException.
                return new Dictionary<SoftGainRuleState.PossibleStates, string>
            {
                    { SoftGainRuleState.PossibleStates.Lowered, "-1" },
                    { SoftGainRuleState.PossibleStates.Neutral, "0" },
                    { SoftGainRuleState.PossibleStates.Raised, "1" },
                }[state];
            }
            if (prescriptionProperty == PTMProperty.FollowP1 || prescriptionProperty == PTMProperty.Inherit)
            {
                if (program.ProgramId == ProgramId.P1)
                {
                    // P1 has no P1 program to follow, so this combination is rejected.
                    throw new InvalidOperationException("Program P1 cannot have property " + property);

                }

                // Re-evaluates with the P1 program's own configuration but keeps the rule state;
                // null is passed as the P1 program for the nested call.
                return PrescribeSoftGain(instrumentId, p1Program, state, null);
            }
            if (prescriptionProperty == PTMProperty.SoftGainPrescription)
            {
                var values = new Dictionary<string, string>()
            {
                { "Minus2","-2"},
                { "Minus1","-1"},
                { "Neutral","0"},
                { "Plus1","1"},
                { "Plus2","2"},
            };

                var fvm = variabilityModel.GetVariant(hearingDeviceConfiguration, program.ProgramTemplate, "PTM.SoftGainPrescription");
                // Only the last dot-separated segment of the variant is used, e.g. a variant
                // ending in ".Plus2" gives "2"; any other suffix throws KeyNotFoundException.
                return values[fvm.Split('.').Last()];
            }
            throw new Exception("Unhandled property " + property);
        }
        private static SoftGainRule GetRule(PersonalizationRule[] personalizationRules)
        {
            // SingleOrDefault throws if more than one SoftGainRule is present; a null array gives
            // null.
            return personalizationRules?.SingleOrDefault(r => r is SoftGainRule) as SoftGainRule;
        }
    }
}
