/*
 * Registers the wind noise attenuation string selector on the shared noise-suppression base. It
 * supplies its schema variable names and a table that turns PTM value names into trimmer value
 * names.
 */
using System;
using System.Collections.Generic;
using Syrora.MpConfig;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
    internal class WindNoiseAttenuationValueSelector : NoiseSuppressionValuesSelectorBase
    {
        /// <summary>
        /// "Medium" maps to plain "On", not "OnMedium".
        /// </summary>
        private Dictionary<string, string> mapping = new Dictionary<string, string>
        {
            {"High", "OnHigh"},
            {"Medium", "On"},
            {"Off", "Off"}
        };

        [ImportingConstructor]
        public WindNoiseAttenuationValueSelector(Lazy<IQueryVariabilityModel> queryVariabilityModel, [CanBeNull, Instance(IsOptional = true)] ILogging<WindNoiseAttenuationValueSelector> logging = null)
            : base(queryVariabilityModel: queryVariabilityModel, logging: logging, name: "WindNoiseAttenuationValueSelector", vmSchemaVar: "FVM.WindNoiseAttenuation",
                ptmSchemaVar: "PTM.WindNoiseAttenuation")
        {
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for any name other than High, Medium
        /// or Off.
        /// </summary>
        protected override Func<string, string> PtmToProdReg => value => mapping[value];
    }
}
