/*
 * Selects the allowed transient noise reduction values for an instrument and program. It reads the
 * instrument's FVM variant to pick a value set from the config. It then narrows that set to the
 * variants the program template allows in the PTM, after mapping them to trimmer value names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using JetBrains.Annotations;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
    internal class TransientNoiseReductionValueSelector : IPossibleStringValuesSelector
    {
        private const string PTMVariation = "PTM.TransientNoiseReduction";

        private readonly IQueryVariabilityModel queryVariabilityModel;

        public string Name => "TransientNoiseReductionValueSelector";

        [ImportingConstructor]
        public TransientNoiseReductionValueSelector(IQueryVariabilityModel queryVariabilityModel)
        {
            this.queryVariabilityModel = queryVariabilityModel;
        }

        /// <summary>
        /// Keys are full PTM variant names; values are the trimmer value strings they correspond
        /// to.
        /// </summary>
        private static readonly Dictionary<string, string> Mapping = new Dictionary<string, string>
        {
            {$"{PTMVariation}.High", "OnHigh"},
            {$"{PTMVariation}.Medium", "OnMedium"},
            {$"{PTMVariation}.Low", "OnLow"},
            {$"{PTMVariation}.Off", "Off"}
        };

        public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            var vmVar = queryVariabilityModel.GetVariant(arguments.Instrument.ToHearingDeviceConfiguration(), "FVM.TransientNoiseReduction");
           
            // Without an FVM variant the result has no PossibleValues set at all, which is not the
            // same as an empty array.
            if (vmVar == null)
            {
                return new StringTrimmerPossibleValues();
            }

            // Single throws unless exactly one value set has the variant as its id.
            var possibleValues = config.ValuesSet.Single(item => item.Id.Equals(vmVar)).Values;

            var ptmPossibleVariants = GetAvailablePTMVariants(arguments.Instrument, arguments.ProgramTemplateOfChangedProgram);

            // Null from GetAvailablePTMVariants means the PTM gives no restriction, so the full
            // value set is returned.
            if (ptmPossibleVariants == null)
            {
                return new StringTrimmerPossibleValues
                {
                    PossibleValues = possibleValues
                };
            }

            return new StringTrimmerPossibleValues
            {
                PossibleValues = possibleValues.Intersect(ptmPossibleVariants).ToArray()
            };
        }

        /// <summary>
        /// Returns null when the model yields null or no variants. A variant missing from Mapping
        /// makes the indexer throw KeyNotFoundException once the sequence is enumerated.
        /// </summary>
        private IEnumerable<string> GetAvailablePTMVariants(HipcConfiguration hiKey, [CanBeNull] string programTemplate)
        {
            var ptmVariants =queryVariabilityModel.GetVariants(hiKey.ToHearingDeviceConfiguration(), programTemplate, PTMVariation);
            
            return ptmVariants != null && ptmVariants.Any()
                ? ptmVariants.Select(variant => Mapping[variant])
                : null;
        }
    }
}
