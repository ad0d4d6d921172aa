/*
 * Builds the graph configuration for each step of an automatic fitting flow. Create starts from
 * the selected configuration when a selector id was given, or from a new empty GraphConfiguration
 * otherwise. It then applies settings shared by every step and hands off to one per-step setup
 * method, chosen by the step passed to the constructor. The aided step reads the graph type from
 * preferences unless the procedure is Speechmapping. Both the aided and finish steps fall back to
 * RemProcedure.FREMPlusSpeechmapping when no procedure was given, and print mode marks target mode
 * through the speechmapping curve list.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    internal class AutoFitGraphConfigurationFactory : IGraphConfigurationFactory
    {
        /// <summary>
        /// Preference location of the graph type that the aided step shows; it is read only when
        /// the procedure is not Speechmapping.
        /// </summary>
        private readonly PreferencePath preferencePathForGraphType = new PreferencePath
        {
            Category = "Graph",
            Context = "AutoFit",
            Element = "GraphType"
        };

        /// <summary>
        /// Resolved on first use; only the aided step touches it.
        /// </summary>
        private System.Lazy<IPreferenceManager> PreferenceManager { get; }
        private System.Lazy<IGraphSelectorManager> GraphSelectorManager { get; }

        /// <summary>
        /// May be null, in which case Create skips the default factory and starts from an empty
        /// GraphConfiguration, so no title, description, unit key or label resolver comes from the
        /// selector.
        /// </summary>
        private readonly string graphSelectorConfigurationId;
        private readonly AutoFitStep autoFitStep;
        /// <summary>
        /// Null means the aided and finish steps use RemProcedure.FREMPlusSpeechmapping.
        /// </summary>
        private readonly RemProcedure? remProcedure;
        /// <summary>
        /// Sets IsPrintGraph and, in the aided step, replaces the on-screen measurement curves with
        /// the print target indication; the finish step ignores it when picking curve types.
        /// </summary>
        private readonly bool isPrint;

        public AutoFitGraphConfigurationFactory(System.Lazy<IGraphSelectorManager> graphSelectorManager,
            System.Lazy<IPreferenceManager> preferenceManager,
            string graphSelectorConfigurationId,
            AutoFitStep autoFitStep,
            RemProcedure? remProcedure,
            bool isPrint)
        {
            this.PreferenceManager = preferenceManager;
            this.GraphSelectorManager = graphSelectorManager;
            this.graphSelectorConfigurationId = graphSelectorConfigurationId;
            this.autoFitStep = autoFitStep;
            this.remProcedure = remProcedure;
            this.isPrint = isPrint;
        }

        public GraphConfiguration Create(string locale)
        {
            // With an id, a new DefaultGraphConfigurationFactory is built on each call, and its
            // title, description and unit keys and its label resolver come along; the step setups
            // below may overwrite any of them.
            var configuration = this.graphSelectorConfigurationId != null
                ? new DefaultGraphConfigurationFactory(GraphSelectorManager, this.graphSelectorConfigurationId).Create(locale)
                : new GraphConfiguration();
            // These three settings hold for every step, including None, because they are applied
            // before the switch.
            configuration.ShowMaxResponse = false;
            configuration.IsMicrophoneMutedIndicatorSupported = false;
            configuration.IsPrintGraph = this.isPrint;

            switch (this.autoFitStep)
            {
                case AutoFitStep.Calibration:
                    this.SetupConfigurationForCalibration(configuration);

                    break;
                case AutoFitStep.Unaided:
                    this.SetupConfigurationForUnaided(locale, configuration);

                    break;
                case AutoFitStep.Aided:
                    this.SetupConfigurationForAided(configuration);

                    break;
                case AutoFitStep.Finish:
                    this.SetupConfigurationForFinish(configuration);
                    break;
                // None and any unlisted step return only the common settings.
                case AutoFitStep.None:
                default:
                    break;
            }

            return configuration;
        }
        /// <summary>
        /// Uses a single input level of 65 and hides the signal-type label; the curve types come
        /// from the selector manager for the calibration graph type.
        /// </summary>
        private void SetupConfigurationForCalibration(GraphConfiguration configuration)
        {
            configuration.GraphType = GraphType.AutoFitCalibration;
            configuration.GraphTitleKey = "String.AutoFit.GraphTitle.Calibration";
            configuration.GraphYUnitKey = "String.Common.Decibel";
            configuration.SignalType = SignalType.Undefined;
            configuration.InputLevels = new double[]
            {
                65
            };
            configuration.ShowSignalTypeLabel = false;
            configuration.SupportedCurveTypes =
                this.GraphSelectorManager.Value.GetSupportedCurveTypes(GraphType.AutoFitCalibration);
        }

        /// <summary>
        /// Uses pink noise at the single level 65. The resolver captures locale, so labels render
        /// in the locale that Create received, and it replaces any resolver set by the default
        /// factory.
        /// </summary>
        private void SetupConfigurationForUnaided(string locale, GraphConfiguration configuration)
        {
            configuration.GraphType = GraphType.AutoFitUnaidedMeasurement;
            configuration.GraphTitleKey = "String.AudiometricRecdReug.Graph.Title.Reug";
            configuration.GraphTitleDescriptionKey =
                "String.AudiometricRecdReug.Graph.Title.Description.PredictedAndMeasured";
            configuration.GraphYUnitKey = "String.Common.Decibel";
            configuration.SignalType = SignalType.PinkNoise;
            configuration.InputLevels = new double[]
            {
                65
            };
            configuration.SupportedCurveTypes =
                this.GraphSelectorManager.Value.GetSupportedCurveTypes(GraphType.AutoFitUnaidedMeasurement);
            configuration.SignalTypeLabelResolver = signalType => GetSignalTypeLabel(signalType, locale);
        }

        private void SetupConfigurationForAided(GraphConfiguration configuration)
        {
            configuration.GraphTitleDescriptionKey =
                "String.AudiometricRecdReug.Graph.Title.Description.TargetAndMeasured";
            configuration.SignalType = SignalType.ISTS;
            configuration.ShowAutoFitAidedCurves = true;
            configuration.BroadbandResolution = BroadbandResolution.OctaveBandOneThird;
            // For example, a null procedure gives FREMPlusSpeechmapping, which takes the graph
            // type from preferences; only Speechmapping forces GraphType.Speechmapping.
            var procedureToUse = this.remProcedure ?? RemProcedure.FREMPlusSpeechmapping;
            configuration.SupportedCurveTypes =
                AutoFitSupportedCurveTypes.GetAided(procedureToUse, this.isPrint);
            configuration.GraphType = procedureToUse == RemProcedure.Speechmapping ? GraphType.Speechmapping : this.PreferenceManager.Value.GetPreference<GraphType>(this.preferencePathForGraphType);

            // Graph types other than these two keep the title and unit keys from the starting
            // configuration, or have none when it was new.
            switch (configuration.GraphType)
            {
                case GraphType.InsertionGain:
                    configuration.GraphTitleKey = "String.FittingGraph.Title.InsertionGain";
                    configuration.GraphYUnitKey = "String.Common.Decibel";

                    break;
                case GraphType.Speechmapping:
                    configuration.GraphTitleKey = "String.FittingGraph.Title.InSituOutput";
                    configuration.GraphYUnitKey = "String.Common.Decibel.Spl";
                    configuration.ShowTarget = true;

                    break;
            }

            // Print output hides the initial measurement and returns early, so the combined aided
            // curves stay off.
            if (this.isPrint)
            {
                configuration.ShowAutoFitInitialMeasurement = false;

                // We are using visibility of speechmapping curves as indication that AFM is in target mode
                configuration.SpeechmappingCurves = new[]
                {
                    SpeechmappingCurveTypeId.TargetMean70, SpeechmappingCurveTypeId.TargetWdrc
                };
                return;
            }

            configuration.ShowAutoFitInitialMeasurement = true;
            configuration.ShowAutoFitAidedCombinedCurves = true;
        }

        /// <summary>
        /// Works like the aided step but is never print-specific: curve types are requested with
        /// print set to false, the initial measurement is hidden and the graph type is left as the
        /// starting configuration had it. Only Speechmapping changes the title and unit keys.
        /// </summary>
        private void SetupConfigurationForFinish(GraphConfiguration configuration)
        {
            configuration.GraphTitleDescriptionKey =
                "String.AudiometricRecdReug.Graph.Title.Description.TargetAndMeasured";
            configuration.SignalType = SignalType.ISTS;
            configuration.ShowAutoFitAidedCurves = true;
            configuration.BroadbandResolution = BroadbandResolution.OctaveBandOneThird;
            var procedureToUse = this.remProcedure ?? RemProcedure.FREMPlusSpeechmapping;
            configuration.SupportedCurveTypes =
                AutoFitSupportedCurveTypes.GetAided(procedureToUse, false);
            configuration.ShowAutoFitInitialMeasurement = false;
            if (procedureToUse == RemProcedure.Speechmapping)
            {
                configuration.GraphTitleKey = "String.FittingGraph.Title.InSituOutput";
                configuration.GraphYUnitKey = "String.Common.Decibel.Spl";
            }
        }

        /// <summary>
        /// Fills the localized format string with the localized signal-type name and the fixed
        /// level 65, formatting with the current culture rather than the requested locale.
        /// </summary>
        private static string GetSignalTypeLabel(global::Galmeria.Phoenix.GenieViews.Preferences.SignalType signalType,
            string locale)
        {
            var signalTypeText = ($"String.Graph.Options.{signalType}.Label").GetString(locale);
            var labelText = "String.AutoFit.SignalLabel.Format(SignalType.Level)".GetString(locale);

            return string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                labelText,
                signalTypeText,
                65);
        }
    }
}
