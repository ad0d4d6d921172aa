using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Configuration factory for graphs containing Clinical RECD information displayed in reports.
    /// </summary>
    internal class ClfsPrintConfigurationFactory : ClfsConfigurationFactory
    {
        /// <summary>
        /// This keeps its own reference because the base field is private.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;

        public ClfsPrintConfigurationFactory(Lazy<IPreferenceManager> preferenceManager, Lazy<IGraphSelectorManager> graphSelectorManager) : base(preferenceManager, graphSelectorManager)
        {
            this.preferenceManager = preferenceManager;
        }

        public override GraphConfiguration Create(string locale)
        {
            var configuration = base.Create(locale);
            // The unit is set again here so the print graph always uses dB SPL, whatever the base
            // returns.
            configuration.GraphYUnitKey = "String.Common.Decibel.Spl";
            configuration.IsPrintGraph = true;

            var inputLevelsPreferencePath = VerifitSupport.VerifitInputLevelsPreferencePath;

            // In some cases CLFS graph may be shown without a probe tube connected, e.g. when we need to show unaided condition in RECD screen, if there's no Target available
            // In such cases SPL values are calculated roughly using Coupler-To-Probe-Mic-Transfer function, in order to visualize CLFS curves
            // This means that in these cases we need to use only RECDRef from preferences (no presence of local condition in the queue), i.e. no RECDOffet values
            // This condition will modify graph axis visually, like labels offset
            var defautlInputLevels = this.preferenceManager.Value.GetPreferenceDefault<double[]>(
                inputLevelsPreferencePath);

            // This overrides the user's current input levels set by the base class.
            configuration.InputLevels = defautlInputLevels;

            // We are using visibility of speechmapping curves as indication that RECD is in target mode
            // TargetMean70/TargetWdrc read as 174's one target id (SpeechmappingCurveIdConverter maps each of them to the target curves)
            configuration.SpeechmappingCurves =
                new[] { SpeechmappingCurveTypeId.Target /* TargetMean70 */, SpeechmappingCurveTypeId.Target /* TargetWdrc */ };

            return configuration;
        }
    }
}
