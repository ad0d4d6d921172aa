/*
 * Builds a toggle for one notification type on one side that reads and writes the active type
 * through the spoken notification manager instead of a trimmer. Initialize queries the current
 * type for the session and side, checks the toggle only when that type matches this item, and
 * enables the item only when some type is active. It sets availability from a
 * "battery_pre_warning" UTL check and then initializes the paired demo command. Execute writes
 * this item's type and passes whether side coupling is on. Settings-changed events update only the
 * checked state, while data-updated events for the session rerun the whole Initialize.
 */
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(typeof(UtlBasedNotificationCommandWithDemo), IsSingleton = false)]
    public class UtlBasedNotificationCommandWithDemo : ToggleUICommand, IIndicatorDataItem
    {
        private readonly KeyValuePair<NotificationType, string> demoIdByType;
        private readonly StrictSide side;
        private SideCouplingData sideCoupling;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IKnowConnectedSides> connectedSides;
        private readonly Lazy<ISpokenNotificationManager> spokenNotificationManager;
        private readonly Lazy<IDemoCommand> demoCommand;
        private readonly CancellationToken cancellationToken;

        [ImportingConstructor]
        public UtlBasedNotificationCommandWithDemo(StrictSide side, KeyValuePair<NotificationType, string> demoIdByType, CancellationToken cancellationToken,
            Lazy<IEventAggregator> eventAggregator, Lazy<IProvideFittingSession> provideFittingSession, Lazy<IKnowConnectedSides> connectedSides,
            Lazy<ISpokenNotificationManager> spokenNotificationManager, Lazy<IDemoCommand> demoCommand)
            : base(eventAggregator)
        {
            this.side = side;
            this.demoIdByType = demoIdByType;
            this.cancellationToken = cancellationToken;
            this.provideFittingSession = provideFittingSession;
            this.connectedSides = connectedSides;
            this.spokenNotificationManager = spokenNotificationManager;
            this.demoCommand = demoCommand;

            // Example: key TonalNotification gives Id
            // "SpokenNotification.Utl.Type.TonalNotification". The label key
            // "String.Indicators.SpokenNotification.Type.TonalNotification" has the same form as
            // the trimmer-based variant, so both show the same label string.
            this.Id = $"SpokenNotification.Utl.Type.{this.demoIdByType.Key}";
            ((UICommand)this.ToggleCommand).LabelKey = $"String.Indicators.SpokenNotification.Type.{this.demoIdByType.Key}";
            this.ToggleCommand.IsChecked = false;

        }

        public UICommand DemoCommand
        {
            get { return this.demoCommand.Value.Command; }
        }

        public string DemoType
        {
            get { return this.demoCommand.Value.DemoType; }
        }

        /// <summary>
        /// Stored before Initialize so that Execute can read the coupling later. Without this
        /// overload, sideCoupling stays null and Execute passes false.
        /// </summary>
        public void Initialize(SideCouplingData sideCoupling)
        {
            this.sideCoupling = sideCoupling;
            this.Initialize();
        }

        public override void Initialize()
        {
            var currentType = this.spokenNotificationManager.Value.GetNotificationType(this.provideFittingSession.Value.SessionId, this.side);
            // Example: a current type of None leaves every item unchecked and disabled. A current
            // type of SpokenNotification checks only the spoken item and enables every item.
            var isActive = currentType != NotificationType.None;

            this.ToggleCommand.IsChecked = isActive && this.demoIdByType.Key == currentType;
            this.IsEnabled = isActive;
            this.IsAvailable = this.spokenNotificationManager.Value.IsSpokenNotificationUtlAvailable(this.provideFittingSession.Value.SessionId, this.side, "battery_pre_warning");

            // The demo command gets the availability just computed, and DemoCommand is refreshed
            // afterwards so its state reflects that initialization.
            this.demoCommand.Value.Initialize(this.demoIdByType, this.side, this.cancellationToken, this.IsAvailable);
            DemoCommand?.Refresh();
        }

        protected override void Execute()
        {
            this.spokenNotificationManager.Value.SetNotificationType(this.provideFittingSession.Value.SessionId, this.side, this.demoIdByType.Key, this.sideCoupling?.IsSideCouplingOn ?? false);
        }

        protected override bool CanExecute()
        {
            // Executable only while this item's side is among the connected sides.
            return this.connectedSides.Value.ConnectedSides.Contains(this.side);
        }

        public override void SubscribeToEvents()
        {
            this.SubscribeToEvent<SpokenNotificationSettingsChangedEvent>(OnSpokenNotificationSettingsChanged);
            this.SubscribeToEvent<SpokenNotificationDataUpdatedEvent>(OnSpokenNotificationDataUpdated);
            this.demoCommand.Value.SubscribeToEvents();
        }

        public override void UnsubscribeFromEvents()
        {
            this.UnsubscribeFromEvent<SpokenNotificationSettingsChangedEvent>(OnSpokenNotificationSettingsChanged);
            this.UnsubscribeFromEvent<SpokenNotificationDataUpdatedEvent>(OnSpokenNotificationDataUpdated);
            this.demoCommand.Value.UnsubscribeFromEvents();
        }
        
        public string IndicatorLabel()
        {
            return ToggleCommand.Label;
        }

        private void OnSpokenNotificationSettingsChanged(SpokenNotificationSettingsChangedEvent e)
        {
            // Only "SpokenNotification.IsEnabled" changes for this side and session count. A
            // selected value that does not parse as a NotificationType leaves the checked state
            // unchanged, and IsEnabled and IsAvailable are not touched here.
            if (e.Id == "SpokenNotification.IsEnabled" && e.Side == this.side && e.FittingSessionId == this.provideFittingSession.Value.SessionId && Enum.TryParse(e.SelectedValue, out NotificationType currentType))
            {
                this.ToggleCommand.IsChecked = currentType == this.demoIdByType.Key;
            }
        }

        private void OnSpokenNotificationDataUpdated(SpokenNotificationDataUpdatedEvent e)
        {
            // Reruns the full Initialize, which also reinitializes and refreshes the demo command.
            if (e.FittingSessionId == this.provideFittingSession.Value.SessionId)
            {
                this.Initialize();
            }
        }

        /// <summary>
        /// Only side, type and token come from the caller. Coupling data arrives later through
        /// Initialize(SideCouplingData).
        /// </summary>
        [ImportingFactory]
        public delegate UtlBasedNotificationCommandWithDemo Factory(StrictSide side,
            KeyValuePair<NotificationType, string> demoIdByType, CancellationToken cancellationToken);
    }
}
