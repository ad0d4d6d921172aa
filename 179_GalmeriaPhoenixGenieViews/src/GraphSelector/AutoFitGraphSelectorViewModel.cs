using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.GraphSelector
{
    /// <summary>
    /// This object represents an AutoFit graph selector UI element.
    /// </summary>
    [Export(typeof(AutoFitGraphSelectorViewModel), IsSingleton = false)]
    public class AutoFitGraphSelectorViewModel : GraphSelectorViewModel
    {
        /// <summary>
        /// Options whose command key contains this text use their own automatic-fit label key.
        /// </summary>
        private const string InputlevelsId = "InputLevels";
        private const string Prefix = "String.Graph.Options";
        private const string Suffix = "AutoFit.Label";

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoFitGraphSelectorViewModel" /> class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="graphSelectorManager">The GraphSelectorManager.</param>
        /// <param name="isMeasurementRunningSupport">The IIsMeasurementRunningSupport.</param>
        [ImportingConstructor]
        public AutoFitGraphSelectorViewModel(
            Lazy<IGraphSelectorManager> graphSelectorManager,
            IViewModelSupport viewModelSupport,
            Lazy<IIsMeasurementRunningSupport> isMeasurementRunningSupport)
            : base(graphSelectorManager, viewModelSupport, isMeasurementRunningSupport, null)
        {
        }

        /// <summary>
        /// Resolves the option label key.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <returns>A string that represents the option label key.</returns>
        protected override string OptionLabelKeyResolver(GraphSelectorOption option)
        {
            // The match is a case-sensitive substring match on the command key, not on the option
            // Id.
            if (option.CommandKey.Contains(InputlevelsId))
            {
                // For an option with Id "X", the key is "String.Graph.Options.X.AutoFit.Label".
                return $"{Prefix}.{option.Id}.{Suffix}";
            }

            // All other options keep the standard label key.
            return base.OptionLabelKeyResolver(option);
        }
    }
}
