/*
 * Registers a singleton string-values selector for omni-directionality patterns. It has no logic
 * of its own: it only passes its name and the FVM and PTM schema variable names to
 * NoiseSuppressionValuesSelectorBase.
 */
using System;
using Syrora.MpConfig;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
    internal class OmniDirectionalityPatternsValuesSelector : NoiseSuppressionValuesSelectorBase
    {
        /// <summary>
        /// The variability model arrives as a Lazy, and logging may be absent, because it is
        /// imported as optional.
        /// </summary>
        [ImportingConstructor]
        public OmniDirectionalityPatternsValuesSelector(Lazy<IQueryVariabilityModel> variabilityModel, [CanBeNull, Instance(IsOptional = true)] ILogging<OmniDirectionalityPatternsValuesSelector> logging = null)
            : base(queryVariabilityModel: variabilityModel, logging: logging, name: "OmniDirectionalityPatternsValuesSelector", vmSchemaVar: "FVM.OmniDirectionalityPatterns", ptmSchemaVar: "PTM.OmniDirectionalityPatterns")
        {
        }
    }
}
