/*
 * Builds the configuration for the CLFS graph from the "Clfs" selector configuration. It then
 * forces graph type ClfsGraph, takes the input levels from the Verifit input-levels preference,
 * makes the target the only highlightable curve, and sets fixed in-situ output title, SPL unit and
 * target-and-measured description keys.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Verifit;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Graph configuration factory for ClfsGraph.
    /// </summary>
    internal class ClfsConfigurationFactory : IGraphConfigurationFactory
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IGraphSelectorManager> graphSelectorManager;

        public ClfsConfigurationFactory(Lazy<IPreferenceManager> preferenceManager, Lazy<IGraphSelectorManager> graphSelectorManager)
        {
            this.preferenceManager = preferenceManager;
            this.graphSelectorManager = graphSelectorManager;
        }

        /// <summary>
        /// Virtual so a subclass can adjust the result; the locale argument is not used here.
        /// </summary>
        public virtual GraphConfiguration Create(string locale)
        {
            // Selected configuration is partial for ClfsGraphPageTitle. It contains ClfsGraphPageTitle subset of curves and some contextual information. Thus configuration is adjusted to be usable outside ClfsGraphPageTitle
            var configuration = this.graphSelectorManager.Value.GetSelectedConfiguration("Clfs");
            configuration.GraphType = GraphType.ClfsGraph;

            var inputLevelsPreferencePath = VerifitSupport.VerifitInputLevelsPreferencePath;
            var inputLevels = this.preferenceManager.Value.GetPreference<double[]>(
                inputLevelsPreferencePath);
            configuration.InputLevels = inputLevels;

            // Cleared first so curves that were highlightable in the selected configuration don't
            // stay highlightable beside the target.
            configuration.HighlightableCurves.Clear();
            configuration.ShowSignalTypeLabel = false;
            configuration.HighlightableCurves.Add(UiCurveType.Target);

            configuration.GraphTitleKey = "String.FittingGraph.Title.InSituOutput";
            configuration.GraphYUnitKey = "String.Common.Decibel.Spl";
            configuration.GraphTitleDescriptionKey = "String.AudiometricRecdReug.Graph.Title.Description.TargetAndMeasured";

            return configuration;
        }
    }
}
