/*
 * Builds the tabbed data logging screen. On load it starts from a fixed list of six tab view
 * names, drops the speech activity and sound equalizer tabs when the data logging manager does not
 * list them as available tools, and loads panels for the names that remain. Each time the selected
 * panel changes, it logs a tool change for panels that support usage logging. It then opens or
 * closes two banners through the notification service, keyed by IDs that stay the same for the
 * life of the instance. Closing the screen publishes an event that carries the active fitting
 * session ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DataLogging;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.SpeechActivityLogging;
using Galmeria.Phoenix.GenieViews.DataLoggingSoundEqualizer;

namespace Galmeria.Phoenix.GenieViews.DataLogging
{
    [Export(typeof(DataLoggingViewModel), IsSingleton = false)]
    [ZENTATRAObsolete]
    public class DataLoggingViewModel : ViewCollectionViewModelBase
    {
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        private const string ConversationActivityConsentNotificationKey = "String.DataLogging.Notification.ConversationActivityConsent";
        /// <summary>
        /// Each Lazy creates its GUID on first use and returns that same value afterwards. A banner
        /// requested under an ID can therefore be found and closed later by the same ID, and each
        /// view model instance has its own pair.
        /// </summary>
        private readonly Lazy<Guid> conversationActivityConsentNotificationId = new Lazy<Guid>(Guid.NewGuid);
        private readonly Lazy<Guid> soundEqualizerNotificationId = new Lazy<Guid>(Guid.NewGuid);

        /// <summary>
        /// Panel names in tab order. LoadPanels may remove the speech activity and sound equalizer
        /// entries but does not reorder the rest.
        /// </summary>
        private static readonly string[] TabViews = new[]
        {
            "DataLoggingSummaryView",
            "UsageLoggingView",
            "VolumeControlLoggingView",
            "DataLoggingEnvironmentsView",
            "DataLoggingSpeechActivityTabsView",
            "SoundEqualizerView",
        };

        [ImportingConstructor]
        public DataLoggingViewModel(
            Lazy<INotificationService> notificationService,
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IDataLoggingManager> dataLoggingManager,
            IViewModelSupport viewModelSupport)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.notificationService = notificationService;
            this.usageLogger = usageLogger;
            this.dataLoggingManager = dataLoggingManager;
            TitleKey = "String.DataLogging.Title";
            TitleFormatKey = "String.DataLogging.Title.Format(TabTitle)";
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            var enabledTabViews = TabViews.ToList();
            var availableTabs = dataLoggingManager.Value.GetAvailableTools();

            // Example: if the tools contain the sound equalizer ID but not the speech activity ID,
            // the six names shrink to five and the speech activity tabs view is not loaded.
            if (!availableTabs.Contains(DataLoggingConstants.SpeechActivityTabId))
            {
                enabledTabViews.Remove("DataLoggingSpeechActivityTabsView");
            }

            if (!availableTabs.Contains(DataLoggingConstants.SoundEqualizerTabId))
            {
                enabledTabViews.Remove("SoundEqualizerView");
            }

            return LoadPanelsByName(enabledTabViews.ToArray());
        }

        /// <summary>
        /// Uses a fixed help topic only when the base class returns null.
        /// </summary>
        public override string HelpId => base.HelpId ?? "Help.22_Fitting_Memory";

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Runs after base cleanup and takes the session ID from ActiveFittingSessionId.
            PublishEvent(new InstrumentLoggingDataReadyEvent() { FittingSessionId = ActiveFittingSessionId });
        }

        protected override void OnSelectedPanelChanged()
        {
            base.OnSelectedPanelChanged();
            // With no panel selected this is null, so no tool change is logged and both handlers
            // below only close their banners if open.
            var selectedViewModel = SelectedPanel?.ViewModel;
            if (selectedViewModel is IDataLoggingUsageLogging toolLogging)
            {
                usageLogger.Value.LogToolChangedEvent(toolLogging.Name);
            }

            HandleConsentNotification(selectedViewModel);
            HandleSoundEqualizerNotification(selectedViewModel);
        }

        private void HandleSoundEqualizerNotification(IViewModel selectedViewModel)
        {
            // Selecting the sound equalizer requests its banner again each time under the same ID,
            // with one Cancel command whose action does nothing. Selecting any other panel closes
            // the banner only if the service reports it as open.
            if (selectedViewModel is SoundEqualizerViewModel)
            {
                var notificationCommands = new Dictionary<string, Action>
                {
                    { "Cancel", () => { } },
                };

                notificationService.Value.RequestNotification(notificationCommands, "String.DataLogging.SoundEqualizer.InfoBanner", Severity.Information, soundEqualizerNotificationId.Value);
            }
            else if (notificationService.Value.IsNotificationOpened(soundEqualizerNotificationId.Value))
            {
                notificationService.Value.CloseNotifications(soundEqualizerNotificationId.Value);
            }
        }

        private void HandleConsentNotification(IViewModel selectedViewModel)
        {
            if (selectedViewModel is DataLoggingSpeechActivityTabsViewModel dataLoggingSpeechActivityTabsViewModel)
            {
                // The warning is raised only when this panel is selected while its view model
                // reports IsEnabled false. Selecting it while enabled leaves any open warning as
                // it is.
                if (!dataLoggingSpeechActivityTabsViewModel.IsEnabled)
                {
                    var consentNotificationCommands = new Dictionary<string, Action>()
                    {
                        ["Update"] = () =>
                        {
                            // The Update command moves the selection to the summary panel.
                            SelectSummaryPanel();
                        },
                    };
                    notificationService.Value.RequestNotification(consentNotificationCommands, ConversationActivityConsentNotificationKey, Severity.Warning, conversationActivityConsentNotificationId.Value);
                }
            }
            else if (notificationService.Value.IsNotificationOpened(conversationActivityConsentNotificationId.Value))
            {
                notificationService.Value.CloseNotifications(conversationActivityConsentNotificationId.Value);
            }
        }

        private void SelectSummaryPanel()
        {
            // SingleOrDefault throws if more than one summary panel exists. When none is loaded,
            // the selection stays unchanged.
            var summaryPanel = Panels.SingleOrDefault(p => p.ViewModel is DataLoggingSummary.DataLoggingSummaryViewModel);

            if (summaryPanel != null)
            {
                SelectedPanel = summaryPanel;
            }
        }
    }
}
