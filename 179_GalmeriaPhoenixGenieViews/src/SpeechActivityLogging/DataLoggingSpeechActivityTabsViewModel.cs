/*
 * Hosts the two speech activity tabs as panels loaded by view name, and gates them on the
 * conversation activity consent read from the data-logging manager. Initialize syncs IsEnabled
 * with that consent. When the feature toggle is on and consent is missing, Initialize also raises
 * an information notification whose action runs the summary command. The notification id is fixed
 * per instance, so CleanupAfterClosing can close the same notification. Tool changes are logged on
 * initialize and on each tab switch, and a requery event re-reads the consent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support.DataLogging;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.SpeechActivityLogging
{
    [Export(typeof(DataLoggingSpeechActivityTabsViewModel), IsSingleton = false)]
    public class DataLoggingSpeechActivityTabsViewModel : ViewCollectionViewModelBase, IDataLoggingUsageLogging, IContentAware
    {
        private const string ConversationActivityConsentNotificationKey = "String.DataLogging.Notification.ConversationActivityConsent";
        /// <summary>
        /// Created on first access and fixed afterwards for this instance, which ties the opened
        /// notification to the later close call.
        /// </summary>
        private readonly Lazy<Guid> conversationActivityConsentNotificationId =
            new Lazy<Guid>(delegate { return Guid.NewGuid(); });
        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<INotificationService> notificationService;
        /// <summary>
        /// Set through ConfigureUsageLoggingViewName and returned by Name; null until that call.
        /// </summary>
        private string toolName;

        /// <summary>
        /// Panels load in this order: the per-environment tab first, the total tab second.
        /// </summary>
        private static readonly string[] TabViews = new[] { "DataLoggingSpeechActivityPerEnvironmentView", "DataLoggingSpeechActivityTotalEnvironmentView" };

        public event EventHandler IsEnabledChanged = delegate{ };

        [ImportingConstructor]
        public DataLoggingSpeechActivityTabsViewModel(
            Lazy<IDataLoggingManager> dataLoggingManager,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<INotificationService> notificationService,
            IViewModelSupport viewModelSupport)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
            this.usageLogger = usageLogger;
            this.notificationService = notificationService;
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            return LoadPanelsByName(TabViews);
        }

        /// <summary>
        /// Asks the base to hold back panel-changed events during Initialize; Initialize logs the
        /// tool change itself.
        /// </summary>
        protected override bool SuppressPanelChangedEventsOnInitialize
        {
            get { return true; }
        }

        public override void Initialize()
        {
            // IsEnabled is updated before the check below, so the notification decision uses the
            // current consent rather than the previous state.
            base.Initialize();
            UpdateEnabledState();
            if (IsFeatureEnabled(FeatureName.GenieNativeForEveryone) && !IsEnabled)
            {
                // The "Update" action does nothing if no command is found, because the call is
                // null-conditional.
                notificationService.Value.RequestNotification(
                    new Dictionary<string, Action>
                    {
                        { "Update", () => GetCommand("To_DataLoggingSummary")?.Execute(null)}
                    },
                    ConversationActivityConsentNotificationKey, Severity.Information, conversationActivityConsentNotificationId.Value);
            }

            usageLogger.Value.LogToolChangedEvent(Name);
        }
        public override void CleanupAfterClosing()
        {
            // Closes the notification only if it is still open; base cleanup and the ready event
            // follow.
            if(notificationService.Value.IsNotificationOpened(conversationActivityConsentNotificationId.Value))
            {
                notificationService.Value.CloseNotifications(conversationActivityConsentNotificationId.Value);
            }
            base.CleanupAfterClosing();
            PublishEvent(new InstrumentLoggingDataReadyEvent { FittingSessionId = this.ActiveFittingSessionId});
        }

        protected override void OnSelectedPanelChanged()
        {
            base.OnSelectedPanelChanged();
            // Only tab view models implementing IDataLoggingUsageLogging are logged; no selection
            // or any other view model is skipped.
            var tabName = SelectedPanel?.ViewModel as IDataLoggingUsageLogging;
            if (tabName is not null)
            {
                usageLogger.Value.LogToolChangedEvent(tabName.Name);
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Consent can change while the view is open, so each requery event re-reads it.
            SubscribeToEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested, EventThread.CurrentThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
        }

        public override string HelpId
        {
            get { return "Help.70E_Fitting_DataLogging_ConversationActivity"; }
        }

        private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent e)
        {
            UpdateEnabledState();
        }

        /// <summary>
        /// Writes only when the reading differs. A null reading compares unequal to either bool, so
        /// it always writes, and the value written is false: e.g. null gives IsEnabled false.
        /// </summary>
        private void UpdateEnabledState()
        {
            var consent = dataLoggingManager.Value.GetConversationActivityConsent();
            if (consent != IsEnabled)
            {
                IsEnabled = consent ?? false;
            }
        }

        public void ConfigureUsageLoggingViewName(string toolNameToLog)
        {
            toolName = toolNameToLog;
        }

        public string Name
        {
            get { return toolName; }
        }

        public bool HasContentToShow
        {
            get
            {
                return dataLoggingManager.Value.GetAvailableTools().Contains(DataLoggingConstants.SpeechActivityTabId);
            }
        }

        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }
    }
}
