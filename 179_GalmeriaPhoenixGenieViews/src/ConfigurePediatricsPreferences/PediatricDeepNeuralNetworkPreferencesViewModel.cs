/*
 * Deep neural network variant of the advanced navigator pediatric panel: it sets its own group
 * name, the "Dnn" context and tab label key. It also switches the directionality level label by
 * the selected instrument's generation.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences
{
    /// <summary>
    /// View model for configure pediatrics preferences - Advanced Navigator DNN version.
    /// </summary>
    [Export(typeof(PediatricDeepNeuralNetworkPreferencesViewModel), IsSingleton = false)]
    public class PediatricDeepNeuralNetworkPreferencesViewModel : PediatricAdvancedNavigatorPreferencesViewModelBase
    {
        /// <summary>
        /// Queried on every read of ShowGen7AndHigherTexts, so the label follows the current
        /// selection.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <inheritdoc/>
        [ImportingConstructor]
        public PediatricDeepNeuralNetworkPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPhoenixStringResolver> stringResolver, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry, Lazy<ISelectionSupport> selectionSupport, [Instance(IsOptional = true)]Lazy<ILogging<PediatricOpenSoundNavigatorPreferencesViewModel>> logging = null)
            : base(viewModelSupport, preferenceManager, stringResolver, assemblyRegistry, logging?.Value)
        {
            // Logging is optional; when none is supplied, the base receives null.
            this.selectionSupport = selectionSupport;
        }

        protected override string GroupName => "ConfigureDnnPediatrics";

        protected override string Context => "Dnn";
        protected override string TabLabelKey => "String.Preferences.ConfigurePediatrics.DeepNeuralNetwork.Tab.Label";

        /// <summary>
        /// True when no instrument is selected, or when the selected one is generation 7.0 or
        /// later; it is false only when an instrument of an earlier generation is selected.
        /// </summary>
        public bool ShowGen7AndHigherTexts => !selectionSupport.Value.HasAnyInstrument ||
                                              selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0));

        [LanguageChangeAware]
        public override string DirectionalityLevelLabel
        {
            get
            {
                // Older instruments keep the plain key, and generation 7 or later, or no
                // selection, adds the ".FromGen7" suffix.
                if (!ShowGen7AndHigherTexts)
                {
                    return GetFeatureLabel("DirectionalityLevel");
                }
                return GetFeatureLabel("DirectionalityLevel.FromGen7");
            }
        }

    }
}
