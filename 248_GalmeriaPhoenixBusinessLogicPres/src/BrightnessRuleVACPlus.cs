/*
 * Supplies the brightness trimmer value for programs whose fitting rationale is
 * "FVM.FittingRationale.VACPlus". GetTrimmerValue finds the patient's BrightnessRule, defaulting
 * to Standard, and PrescribeBrightness reads the "PTM.BrightnessPrescription" property for the
 * instrument and program template. That property decides the source of the value: the rule state,
 * a recursion into the P1 program, or a fixed variant. The result is a step string between "-2"
 * and "2".
 */
using System.Collections.Generic;
using System.Linq;

using Syrora.MpConfig;

using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IBrightnessRule), IsSingleton = true)]
    internal class BrightnessRuleVACPlus : IBrightnessRule
    {
        /// <summary>
        /// PrescribeBrightnessTrimmer picks this rule when the program's rationale name appears in
        /// this list.
        /// </summary>
        public IReadOnlyList<string> FittingRationale { get; } = new[] { "FVM.FittingRationale.VACPlus" };
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryVariabilityModelUtility queryVariabilityModelUtility;

        [ImportingConstructor]
        public BrightnessRuleVACPlus(IQueryVariabilityModel variabilityModel, IQueryVariabilityModelUtility queryVariabilityModelUtility)
        {
            this.variabilityModel = variabilityModel;
            this.queryVariabilityModelUtility = queryVariabilityModelUtility;
        }

        public BrightnessRule GetRule(PersonalizationRule[] personalizationRules)
        {
            BrightnessRule rule = null;
            if (personalizationRules != null)
            {
                // SingleOrDefault throws if the array holds more than one BrightnessRule and
                // yields null when it holds none.
                rule = personalizationRules.SingleOrDefault(r => r is BrightnessRule) as BrightnessRule;
            }
            return rule;
        }

        public string GetTrimmerValue(PersonalizationRule[] personalizationRules, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup p1Program)
        {
            var brightnessRule = GetRule(personalizationRules);
            // A missing rule, or one whose Value is null, is treated as Standard, which maps to
            // "0" when the rule is followed.
            return PrescribeBrightness(instrumentId, program, brightnessRule?.Value.State ?? BrightnessRuleState.PossibleStates.Standard, p1Program);
        }

        private string PrescribeBrightness(HipcConfiguration instrumentId, ProgramSetup program, BrightnessRuleState.PossibleStates state, ProgramSetup p1Program)
        {
            // Existence and the property text are queried separately, so a variation that is
            // absent still ends up in the rule-following branch even if the property reads as
            // something else.
            var hasProperty = queryVariabilityModelUtility.ExistsVariation(variabilityModel, instrumentId, program, "PTM.BrightnessPrescription");
            string property = variabilityModel.GetProperty(instrumentId.ToHearingDeviceConfiguration(), program.ProgramTemplate, "PTM.BrightnessPrescription");
            // A null property becomes PTMProperty.None; when the variation also exists, None
            // reaches the final throw.
            PTMProperty brightnessProperty = property?.GetProperty() ?? PTMProperty.None;
            // For example, with no variation and a rule state of Increased, the method returns
            // "1".
            if (!hasProperty || brightnessProperty == PTMProperty.FollowBrightnessRule)
            {
                var brightnessRuleOutput = new Dictionary<BrightnessRuleState.PossibleStates, string>
                {
                    [BrightnessRuleState.PossibleStates.Reduced] = "-1",
                    [BrightnessRuleState.PossibleStates.Standard] = "0",
                    [BrightnessRuleState.PossibleStates.Increased] = "1"
                };

                // The indexer throws KeyNotFoundException for any state other than the three
                // listed.
                return brightnessRuleOutput[state];
            }
            else if (brightnessProperty == PTMProperty.FollowP1 || brightnessProperty == PTMProperty.Inherit)
            {
                // This check ends the recursion: P1 cannot defer to itself, so a P1 program with
                // FollowP1 or Inherit throws instead of looping.
                if (program.ProgramId == ProgramId.P1)
                {
                    throw new System.InvalidOperationException($"Program P1 cannot have property {property}");
                }

                // The call recurses once with the P1 setup and the same state; a null p1Program is
                // passed on because the P1 check above stops any further hop.
                return PrescribeBrightness(instrumentId, p1Program, state, null);
            }
            else if (brightnessProperty == PTMProperty.SingleValue)
            {
                var singleValueMap = new Dictionary<string, string>
                {
                    ["Minus2"] = "-2",
                    ["Minus1"] = "-1",
                    ["Neutral"] = "0",
                    ["Plus1"] = "1",
                    ["Plus2"] = "2",
                };
                var singleValue = variabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), program.ProgramTemplate, "PTM.BrightnessPrescription");
                // Only the last dot-separated segment is matched, so a variant ending in ".Minus2"
                // gives "-2"; any other suffix throws KeyNotFoundException.
                return singleValueMap[singleValue.Split('.').Last()];
            }
            else
            {
                throw new System.InvalidOperationException($"Unhandled property {property}");
            }
        }
    }
}
