/*
 * Picks the string values set for noise reduction based on which PTM.NoiseReduction variants the
 * changed program's template offers. It does this without NoiseSuppressionValuesSelectorBase.
 */
using System.Linq;

using Galmeria.Phoenix;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngineInterface;

using Syrora.MpConfig;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    /// <summary> Singleton possible values selector for NoiseSuppression. </summary>
    [Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
    // ReSharper disable once ClassNeverInstantiated.Local
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Local
    internal class NoiseSuppressionSelector(IQueryVariabilityModel queryVariabilityModel) : IPossibleStringValuesSelector
    {
        private readonly IQueryVariabilityModel queryVariabilityModel = queryVariabilityModel;

        public string Name => nameof(NoiseSuppressionSelector);

        public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            // The default id is kept only when the template offers no On variant; Off alone also
            // ends in the default set.
            var configName = config.DefaultStringValuesSetId;
            var nrVariants = queryVariabilityModel.GetVariants(arguments.Instrument.ToHearingDeviceConfiguration(), arguments.ProgramTemplateOfChangedProgram, "PTM.NoiseReduction");
            if (nrVariants.Contains("PTM.NoiseReduction.On") && nrVariants.Contains("PTM.NoiseReduction.Off"))
            {
                configName = "OnOffValues";
            }
            else if (nrVariants.Contains("PTM.NoiseReduction.On"))
            {
                configName = "OnValue";
            }

            // Single throws if the config lacks the chosen set id or holds it twice. A config used
            // with this selector therefore needs OnOffValues and OnValue sets whenever those
            // variant combinations can occur.
            return new StringTrimmerPossibleValues
                   {
                       PossibleValues = config.ValuesSet.Single(item => item.Id.Equals(configName)).Values
                   };
        }
    }
}
