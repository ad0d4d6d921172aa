/*
 * Adds no logic of its own. NoiseSuppressionValuesSelectorBase does all the selection, given this
 * selector's name, null for two arguments, and the FVM.BeamformerAdaptationPerformance and
 * PTM.BeamformerAdaptationPerformance variation names.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
internal class BeamFormerAdaptationPerformanceValuesSelector : NoiseSuppressionValuesSelectorBase
{
    [ImportingConstructor]
    public BeamFormerAdaptationPerformanceValuesSelector(Lazy<IQueryVariabilityModel> variabilityModel, [Instance(IsOptional = true)] ILogging<BeamFormerAdaptationPerformanceValuesSelector> logging = null)
        : base(variabilityModel, logging, nameof(BeamFormerAdaptationPerformanceValuesSelector), null, null, "FVM.BeamformerAdaptationPerformance", "PTM.BeamformerAdaptationPerformance")
    {
    }
}
