/*
 * Supplies the environments data-logging graph. Sessions are the monaural memory sessions from the
 * data-logging manager, passed through the base's most-recent filter, and the graph is capped at a
 * fixed maximum. The rest of the class hands the base resource keys for axes, legends, tooltips,
 * tool text and help. Initialize clears the manager's session data before the base initializes and
 * then logs the tool change. Closing publishes an event that carries the active fitting session,
 * and several keys switch on the feature toggle.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DataLogging;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.EnvironmentLogging
{
    [Export(typeof(DataLoggingEnvironmentsViewModel), IsSingleton = false)]
    public class DataLoggingEnvironmentsViewModel : DataLoggingEnvironmentsViewModelBase
    {
        /// <summary>
        /// Resolved lazily on first Value access and shared by Initialize, session loading and
        /// HasContentToShow.
        /// </summary>
        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        private readonly Lazy<IUsageLogger> usageLogger;
        [ImportingConstructor]
        public DataLoggingEnvironmentsViewModel(
            Lazy<IDataLoggingManager> dataLoggingManager,
            Lazy<IQueryHipcModel> queryHipcModel,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IUsageLogger> usageLogger,
            IViewModelSupport viewModelSupport)
            : base(queryHipcModel, selectionSupport, displayDateTimeProvider, viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
            this.usageLogger = usageLogger;
        }

        /// <summary>
        /// Order matters here: session data is cleared before base initialization runs, and the
        /// tool change is logged only after it, under this.Name.
        /// </summary>
        public override void Initialize()
        {
            dataLoggingManager.Value.ClearSessionsData();
            base.Initialize();
            usageLogger.Value.LogToolChangedEvent(this.Name);
        }

        /// <summary>
        /// Takes every monaural session from the manager and lets the base's most-recent filter
        /// decide how many are kept.
        /// </summary>
        protected override MemorySession[] GetAllAvailableSessions()
        {
            return GetMostRecentMemorySessions(dataLoggingManager.Value.GetMonauralMemorySessions());
        }

        /// <summary>
        /// False whenever the manager's list of available tools lacks the environment tab id.
        /// </summary>
        public override bool HasContentToShow
        {
            get
            {
                return dataLoggingManager.Value.GetAvailableTools().Contains(DataLoggingConstants.EnvironmentTabId);
            }
        }
        /// <summary>
        /// Fixed upper bound for the graph, independent of the loaded sessions.
        /// </summary>
        protected override double GraphMaxValue
        {
            get { return 110; }
        }

        /// <summary>
        /// Runs on language change so data labels and session legends are re-resolved from their
        /// resource keys in the new language.
        /// </summary>
        [LanguageChangeAware]
        private void LanguageChanged()
        {
            UpdateDataLabels();
            UpdateSessionLegends();
        }

        /// <summary>
        /// Base cleanup runs first; only then is the ready event published with
        /// ActiveFittingSessionId.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            PublishEvent(new InstrumentLoggingDataReadyEvent { FittingSessionId = this.ActiveFittingSessionId});
        }

        /// <summary>
        /// Null under the feature toggle, so no Y-axis label format key is supplied; otherwise it
        /// reuses the same value format key as GraphBarValueFormatKey.
        /// </summary>
        public override string YAxisLabelFormatKey
        {
            get { return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ? null : "String.DataLogging.DataLoggingConversationTracking.Value.Format(Value)"; }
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
        /// Under the toggle an alternate-prefixed header key is used; otherwise the base class's
        /// key is kept unchanged.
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
        /// Legend keys come in label and description pairs for the complex, moderate and simple
        /// categories.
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

        /// <summary>
        /// The toggle picks between the alternate-prefixed and the standard tool-label key; the
        /// description key below has no such variant.
        /// </summary>
        public override string ToolLabelKey
        {
            get
            {
                return IsFeatureEnabled(FeatureName.GenieNativeForEveryone) ?
                    "String.ZENTATRA.DataLogging.Environment.ToolDescription.Label" :
                    "String.DataLogging.Environment.ToolDescription.Label";
            }
        }

        public override string ToolDescriptionKey
        {
            get { return "String.DataLogging.Environment.ToolDescription.Description"; }
        }

        public override string GraphBarValueFormatKey
        {
            get { return "String.DataLogging.DataLoggingConversationTracking.Value.Format(Value)"; }
        }

        public override string HelpId
        {
            get { return "Help.70D_Fitting_DataLogging_Environments"; }
        }
    }
}
