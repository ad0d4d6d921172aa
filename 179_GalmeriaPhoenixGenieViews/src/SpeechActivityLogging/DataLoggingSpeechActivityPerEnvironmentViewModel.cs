/*
 * Supplies the per-environment speech activity graph for the most recent monaural memory sessions
 * from the data-logging manager. It plots five categories: three speech levels with an "Empty"
 * entry between each pair. Consent to conversation activity comes from the manager as a nullable
 * flag and is passed to the base. Initialize clears the manager's session data before base
 * initialization. Under the feature toggle the X axis takes a plain session-id key and category
 * labels become bare session numbers. The total view derives from this class and overrides its
 * categories, labels and keys.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DataLogging;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.SpeechActivityLogging
{
    [Export(typeof(DataLoggingSpeechActivityPerEnvironmentViewModel), IsSingleton = false)]
    public class DataLoggingSpeechActivityPerEnvironmentViewModel : DataLoggingSpeechActivityViewModelBase
    {
        /// <summary>
        /// Lazy, so the manager is resolved on first use rather than at construction.
        /// </summary>
        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        [ImportingConstructor]
        public DataLoggingSpeechActivityPerEnvironmentViewModel(
            Lazy<IDataLoggingManager> dataLoggingManager,
            Lazy<IQueryHipcModel> queryHipcModel,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            IViewModelSupport viewModelSupport)
            : base(queryHipcModel, selectionSupport, displayDateTimeProvider, viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
        }

        /// <summary>
        /// Session data is cleared before the base initializes; unlike the environments view model,
        /// this one logs no tool change itself.
        /// </summary>
        public override void Initialize()
        {
            dataLoggingManager.Value.ClearSessionsData();
            base.Initialize();
        }

        /// <summary>
        /// Re-resolves the category axis labels and the session legends after a language switch.
        /// </summary>
        [LanguageChangeAware]
        private void LanguageChanged()
        {
            UpdateCategoryAxisLabels();
            UpdateSessionLegends();
        }

        public override bool HasContentToShow
        {
            get
            {
                return dataLoggingManager.Value.GetAvailableTools().Contains(DataLoggingConstants.SpeechActivityTabId);
            }
        }
        /// <summary>
        /// Nullable and passed through unchanged, so an unknown consent reaches the base as null
        /// and is not turned into false here.
        /// </summary>
        protected override bool? IsConversationActivityConsentGiven
        {
            get
            {
                return dataLoggingManager.Value.GetConversationActivityConsent();
            }
        }

        /// <summary>
        /// Array order fixes the order on the axis: five entries, with "Empty" at index 1 and index
        /// 3 between SimpleSpeech, ModerateSpeech and ComplexSpeech.
        /// </summary>
        protected override string[] GetCategories()
        {
            return new[] { "SimpleSpeech", "Empty", "ModerateSpeech", "Empty", "ComplexSpeech" };
        }
        protected override MemorySession[] GetAllAvailableSessions()
        {
            return GetMostRecentMemorySessions(dataLoggingManager.Value.GetMonauralMemorySessions());
        }

        /// <summary>
        /// Base axis setup runs first; under the toggle only the X-axis label key is replaced
        /// afterwards, so every other axis setting from the base stays.
        /// </summary>
        protected override void UpdateAxis()
        {
            base.UpdateAxis();
            if(IsFeatureEnabled(FeatureName.GenieNativeForEveryone))
            {
                XAxis.LabelKey = "String.DataLogging.CategoryAxis.SessionId";
            }
        }

        /// <summary>
        /// Under the toggle the format argument is ignored and the label is the bare number, e.g.
        /// session 3 gives "3"; otherwise the base formats it.
        /// </summary>
        protected override string FormatCategoryAxisLabel(string categoryAxisValueFormat, int sessionNumber)
        {
            if (IsFeatureEnabled(FeatureName.GenieNativeForEveryone))
            {
                return sessionNumber.ToString();
            }
            return base.FormatCategoryAxisLabel(categoryAxisValueFormat, sessionNumber);
        }


        /// <summary>
        /// Resolved with GetString on each read, so the text matches the current language.
        /// </summary>
        [LanguageChangeAware]
        public string TabLabel
        {
            get
            {
                return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ?
                    "String.ZENTATRA.DataLogging.SpeechActivity.Tab.PerEnvironment.Label".GetString() :
                    "String.DataLogging.SpeechActivity.Tab.PerEnvironment.Label".GetString();
            }
        }

        /// <summary>
        /// Virtual so that the total view can supply its own info text.
        /// </summary>
        [LanguageChangeAware]
        public virtual string InfoLabel
        {
            get { return "String.DataLogging.SpeechActivity.PerEnvironment.Info.Label".GetString(); }
        }

        /// <summary>
        /// Null under the toggle, so no Y-axis format key is supplied; otherwise it uses the value
        /// format key.
        /// </summary>
        public override string YAxisLabelFormatKey
        {
            get
            {
                return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ? null : "String.DataLogging.DataLoggingConversationTracking.Value.Format(Value)";
            }
        }

        public override string XAxisLabelFormatKey
        {
            get { return "String.DataLogging.CategoryAxis.SessionId.Format(Value)"; }
        }

        public override string YAxisTitleKey
        {
            get { return "String.DataLogging.DataLoggingConversationTracking.YAxis"; }
        }

        /// <summary>
        /// Fixed extra amount handed to the base for the Y axis; how it is applied is decided in
        /// the base.
        /// </summary>
        protected override double YAxisExcessValue
        {
            get { return 5; }
        }

        /// <summary>
        /// Under the toggle an alternate-prefixed header key is used; otherwise the base key is
        /// kept.
        /// </summary>
        public override string SessionLegendHeaderKey
        {
            get { return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ? "String.ZENTATRA.DataLogging.SessionLegend.Header" : base.SessionLegendHeaderKey; }
        }

        public override string DateToFromFormatKey
        {
            get { return "String.DataLogging.MemorySession.Label.Format(StartDate.EndDate)"; }
        }

        public override string SessionAndDateFormatKey
        {
            get { return "String.DataLogging.SessionId.Value.Format(SessionId.Value.Days)"; }
        }

        public override string TodayKey
        {
            get { return "String.DataLogging.DateTime.Today"; }
        }

        /// <summary>
        /// The toggle chooses between the alternate-prefixed and the standard per-environment
        /// tool-label key.
        /// </summary>
        public override string ToolLabelKey
        {
            get { return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ?
                    "String.ZENTATRA.DataLogging.SpeechActivity.PerEnvironment.ToolDescription.Label" :
                    "String.DataLogging.SpeechActivity.PerEnvironment.ToolDescription.Label"; }
        }

        public override string ToolDescriptionKey
        {
            get { return "String.DataLogging.SpeechActivity.PerEnvironment.ToolDescription.Description"; }
        }

        /// <summary>
        /// Legend keys come in label and description pairs for each speech level.
        /// </summary>
        public override string LegendComplexLabelKey
        {
            get { return "String.DataLogging.Legend.Complex.Label"; }
        }

        public override string LegendComplexDescriptionKey
        {
            get { return "String.DataLogging.Legend.Complex.Description"; }
        }

        public override string LegendModerateLabelKey
        {
            get { return "String.DataLogging.Legend.Moderate.Label"; }
        }

        public override string LegendModerateDescriptionKey
        {
            get { return "String.DataLogging.Legend.Moderate.Description"; }
        }

        public override string LegendSimpleLabelKey
        {
            get { return "String.DataLogging.Legend.Simple.Label"; }
        }

        public override string LegendSimpleDescriptionKey
        {
            get { return "String.DataLogging.Legend.Simple.Description"; }
        }

        public override string GraphBarValueFormatKey
        {
            get { return "String.DataLogging.DataLoggingConversationTracking.Value.Format(Value)"; }
        }

        /// <summary>
        /// Builds the tooltip key from the category name, e.g. "ComplexSpeech" gives
        /// "String.DataLogging.SpeechActivity.ToolTip.ValueDescription.ComplexSpeech.Format(Value)".
        /// </summary>
        protected override string GraphValueDescriptionFormatKey(string category)
        {
            return "String.DataLogging.SpeechActivity.ToolTip.ValueDescription." + category + ".Format(Value)";
        }
    }
}
