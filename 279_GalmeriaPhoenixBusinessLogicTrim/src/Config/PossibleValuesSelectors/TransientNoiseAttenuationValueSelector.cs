/*
 * Registers the transient noise attenuation string selector on the shared noise-suppression base.
 * It supplies its FVM and PTM schema variable names and a conversion from PTM value names.
 */
using System;
using Syrora.MpConfig;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
    internal class TransientNoiseAttenuationValueSelector : NoiseSuppressionValuesSelectorBase
    {
        [ImportingConstructor]
        public TransientNoiseAttenuationValueSelector(Lazy<IQueryVariabilityModel> queryVariabilityModel, [CanBeNull, Instance(IsOptional = true)] ILogging<TransientNoiseAttenuationValueSelector> logging = null)
            :
        base(queryVariabilityModel: queryVariabilityModel, logging: logging, name: "TransientNoiseAttenuationValueSelector", vmSchemaVar: "FVM.TransientNoiseAttenuation",
            ptmSchemaVar: "PTM.TransientNoiseReduction")
        {
        }

        /// <summary>
        /// "Off" stays "Off"; any other name gets an "On" prefix, so "High" becomes "OnHigh".
        /// </summary>
        protected override Func<string, string> PtmToProdReg => value => value == "Off" ? "Off" : "On" + value;
    }
}
