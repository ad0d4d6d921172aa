/*
 * Selects the string or matrix value set for a trimmer according to the instrument's ReserveGain
 * variant. Both GetValues overloads resolve a set id through GetConfigName, which asks the
 * variability model for the "FVM.ReserveGain" variant, and then pick that set from the trimmer
 * config.
 */
using System;
using System.Globalization;
using System.Linq;
using Syrora.MpConfig;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleStringValuesSelector), typeof(IPossibleMatrixValuesSelector), IsSingleton = true)]
    internal class ReserveGainValueSetSelector : MatrixValuesSelectorBase, IPossibleStringValuesSelector, IPossibleMatrixValuesSelector, ILoggable
    {
        private readonly IQueryVariabilityModel queryVariabilityModel;

        [ImportingConstructor]
        public ReserveGainValueSetSelector(IQueryVariabilityModel queryVariabilityModel, IQueryConstantsModel constantsModel, [CanBeNull, Instance(IsOptional = true)] ILogging<IQueryVariabilityModel> logging = null)
            : base(queryVariabilityModel, constantsModel)
        {
            Logging = logging;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        public ILogging Logging { get; private set; }
        public string Name => "ReserveGainValueSetSelector";
        /// <summary>
        /// Single throws unless exactly one value set has the resolved id.
        /// </summary>
        public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            var configName = GetConfigName(config.DefaultStringValuesSetId, arguments.Instrument);
            return new StringTrimmerPossibleValues()
            {
                PossibleValues = config.ValuesSet.Single(item => item.Id.Equals(configName)).Values
            };
        }
        
        public IMatrixTrimmerPossibleValues GetValues(MatrixTrimmerConfig config,
            PossibleValuesSelectorArguments arguments)
        {
            var configName = GetConfigName(config.DefaultMatrixSetId, arguments.Instrument);
            var matrixValues = config.MatrixSet(configName, true);

            // Each Lazy builds its limit array on first access and then keeps it for that result
            // object.
            return new MatrixTrimmerPossibleValues()
            {
                minLimit = new Lazy<double[][]>(() => Clone(matrixValues.MinLimit)),
                maxLimit = new Lazy<double[][]>(() => Clone(matrixValues.MaxLimit)),
                MinDelta = matrixValues.MinDelta
            };
        }

        /// <summary>
        /// Falls back to defaultConfig and logs an error when the instrument has no ReserveGain
        /// variant. Otherwise it takes the last dot-separated segment, for example
        /// "FVM.ReserveGain.Level2" gives "Level2".
        /// </summary>
        private string GetConfigName(string defaultConfig, HipcConfiguration hipcConfiguration)
        {
            var configId = defaultConfig;
            var reserveGainVariant = queryVariabilityModel.GetVariant(hipcConfiguration.ToHearingDeviceConfiguration(), "FVM.ReserveGain");
            if (reserveGainVariant == null)
            {
                string msg = string.Format(CultureInfo.InvariantCulture, "Could not retrieve ReserveGain variability for instrument {0}", hipcConfiguration);
                this.Log().Error(msg);
            }
            else
            {
                configId = reserveGainVariant.Split('.').Last();
            }
            return configId;
        }
    }
}
