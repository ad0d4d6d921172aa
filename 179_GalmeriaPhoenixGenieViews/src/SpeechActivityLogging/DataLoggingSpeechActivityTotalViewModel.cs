/*
 * Turns the per-environment speech graph into a single total category. It inherits the consent,
 * axis and legend handling, replaces the categories with TotalSpeech, hides the icons above the
 * graph, and swaps the tab, info and tool text keys. Sessions are read the same way as in the base
 * class, through this class's own lazy manager reference.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.SpeechActivityLogging
{
    [Export(typeof(DataLoggingSpeechActivityTotalViewModel), IsSingleton = false)]
    public class DataLoggingSpeechActivityTotalViewModel : DataLoggingSpeechActivityPerEnvironmentViewModel
    {
        /// <summary>
        /// The same instance is also passed to the base constructor.
        /// </summary>
        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        [ImportingConstructor]
        public DataLoggingSpeechActivityTotalViewModel(
            Lazy<IDataLoggingManager> dataLoggingManager,
            Lazy<IQueryHipcModel> queryHipcModel,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            IViewModelSupport viewModelSupport)
            : base(dataLoggingManager, queryHipcModel, selectionSupport, displayDateTimeProvider, viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
        }

        /// <summary>
        /// Refreshes the category labels and session legends on language change.
        /// </summary>
        [LanguageChangeAware]
        private void LanguageChanged()
        {
            UpdateCategoryAxisLabels();
            UpdateSessionLegends();
        }

        protected override string[] GetCategories()
        {
            // A single category, so each session has one value instead of five entries.
            return new[] { "TotalSpeech" };
        }
        protected override MemorySession[] GetAllAvailableSessions()
        {
            return GetMostRecentMemorySessions(dataLoggingManager.Value.GetMonauralMemorySessions());
        }

        /// <summary>
        /// Declared with new, so it hides rather than overrides: code reading TabLabel through the
        /// base type gets the per-environment text.
        /// </summary>
        [LanguageChangeAware]
        public new string TabLabel
        {
            get
            {
                return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ? "String.ZENTATRA.DataLogging.SpeechActivity.Tab.Total.Label".GetString() : "String.DataLogging.SpeechActivity.Tab.Total.Label".GetString();
            }
        }

        [LanguageChangeAware]
        public override string InfoLabel
        {
            get { return "String.DataLogging.SpeechActivity.Total.Info.Label".GetString(); }
        }

        /// <summary>
        /// Turns off icons above the graph for the single total category.
        /// </summary>
        public override bool ShowIconsAboveGraph
        {
            get { return false; }
        }

        /// <summary>
        /// The toggle chooses between the alternate-prefixed and the standard total tool-label key.
        /// </summary>
        public override string ToolLabelKey
        {
            get { return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ?
                    "String.ZENTATRA.DataLogging.SpeechActivity.Total.ToolDescription.Label" :
                    "String.DataLogging.SpeechActivity.Total.ToolDescription.Label"; }
        }

        public override string ToolDescriptionKey
        {
            get { return "String.DataLogging.SpeechActivity.Total.ToolDescription.Description"; }
        }
    }
}
