/*
 * Backs the play button that starts a notification demo for one side in the current fitting
 * session, and keeps that button enabled only while a demo can run. Initialize must be called
 * first: it stores the notification type, demo id, side, cancellation token and availability, then
 * reads the side's connection and charging state once. After SubscribeToEvents, session-scoped
 * events update the running, charging and connection flags. Each flag change goes through
 * UpdateProperty, which refreshes the command so CanExecuteDemo is re-evaluated. ExecuteDemo sends
 * the stored demo id either to the spoken notification manager or to the indicator demonstration
 * manager, depending on the type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    /// <summary>
    /// Exported as non-singleton, so each instance keeps its own side, demo id and flags.
    /// </summary>
    [Export(typeof(IDemoCommand), IsSingleton = false)]
    public class DemoCommand : IDemoCommand
    {
        /// <summary>
        /// Dependencies are Lazy, so each service is resolved at its first .Value access, not at
        /// construction.
        /// </summary>
        private readonly Lazy<IConditionCatalog> conditionCatalog;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IKnowConnectedSides> connectedSides;
        private readonly Lazy<ISpokenNotificationManager> spokenNotificationManager;
        private readonly Lazy<IIndicatorDemonstrationManager> indicatorDemonstrationManager;
        private readonly Lazy<IBatteryManager> batteryManager;

        /// <summary>
        /// Set by Initialize, then changed only by the event handlers through UpdateProperty.
        /// </summary>
        private NotificationType notificationType;
        /// <summary>
        /// True between a started and a completed demo event for this session, and it blocks
        /// execution.
        /// </summary>
        private bool isDemoRunning;
        private bool isBatteryCharging;
        private bool isAvailable;
        private bool isInstrumentConnected;
        private string demoId;
        private StrictSide side;
        private CancellationToken cancellationToken;

        [ImportingConstructor]
        public DemoCommand(
            Lazy<IConditionCatalog> conditionCatalog,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IKnowConnectedSides> connectedSides,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            Lazy<IIndicatorDemonstrationManager> indicatorDemonstrationManager,
            Lazy<IBatteryManager> batteryManager)
        {
            this.conditionCatalog = conditionCatalog;
            this.eventAggregator = eventAggregator;
            this.provideFittingSession = provideFittingSession;
            this.connectedSides = connectedSides;
            this.spokenNotificationManager = spokenNotificationManager;
            this.indicatorDemonstrationManager = indicatorDemonstrationManager;
            this.batteryManager = batteryManager;

            // Built before Initialize runs, so until then CanExecuteDemo returns false because
            // isInstrumentConnected starts false. The third delegate reports isAvailable, which
            // Initialize sets.
            Command = new UICommand(ExecuteDemo, CanExecuteDemo, () => isAvailable)
            {
                DescriptionKey = "String.Action.Play.Description"
            };
        }

        public UICommand Command { get; }

        /// <summary>
        /// The enum name of the stored type, for example "Spoken" after Initialize with a Spoken
        /// key.
        /// </summary>
        public string DemoType => notificationType.ToString();

        /// <summary>
        /// The pair's key selects how ExecuteDemo dispatches, and its value is the demo id passed
        /// to the manager. isAvailable defaults to true.
        /// </summary>
        public void Initialize(KeyValuePair<NotificationType, string> demoIdByType, StrictSide side, CancellationToken cancellationToken, bool isAvailable = true)
        {
            notificationType = demoIdByType.Key;
            demoId = demoIdByType.Value;
            this.side = side;
            this.cancellationToken = cancellationToken;
            this.isAvailable = isAvailable;

            // This is only a snapshot. Later changes arrive through OnConnectedSidesChanged, and
            // only while events are subscribed.
            isInstrumentConnected = connectedSides.Value.ConnectedSides.Contains(this.side);

            // Vibration gets the "Action.Play" graphic, and every other type, including None, gets
            // "SpoNo.Play".
            Command.GraphicKey = notificationType == NotificationType.Vibration ? "Action.Play" : "SpoNo.Play";
            Command.Refresh();

            UpdateIsBatteryCharging();
        }

        /// <summary>
        /// Handlers are registered as method groups, and UnsubscribeFromEvents removes the same
        /// five, so the two calls should be paired.
        /// </summary>
        public void SubscribeToEvents()
        {
            eventAggregator.Value.Subscribe<IndicatorDemoStartedEvent>(OnDemoStarted);
            eventAggregator.Value.Subscribe<IndicatorDemoCompletedEvent>(OnDemoCompleted);
            eventAggregator.Value.Subscribe<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            eventAggregator.Value.Subscribe<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            eventAggregator.Value.Subscribe<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
        }

        public void UnsubscribeFromEvents()
        {
            eventAggregator.Value.Unsubscribe<IndicatorDemoStartedEvent>(OnDemoStarted);
            eventAggregator.Value.Unsubscribe<IndicatorDemoCompletedEvent>(OnDemoCompleted);
            eventAggregator.Value.Unsubscribe<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            eventAggregator.Value.Unsubscribe<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            eventAggregator.Value.Unsubscribe<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
        }

        /// <summary>
        /// Events from other fitting sessions are ignored, and the flag is taken from whether this
        /// instance's side is connected.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId)
            {
                UpdateProperty(ref isInstrumentConnected, e.IsSideConnected(side));
            }
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            // Re-reads the charging state only when the event is for this session and lists this
            // side.
            if (e.FittingSessionId == provideFittingSession.Value.SessionId && e.Sides.Contains(side))
            {
                UpdateIsBatteryCharging();
            }
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId)
            {
                UpdateIsBatteryCharging();
            }
        }

        /// <summary>
        /// None does nothing. Vibration, Acoustic and IndicatorDemonstration all go to the
        /// indicator demonstration manager with the same session, side, demo id and token.
        /// </summary>
        private void ExecuteDemo()
        {
            switch (notificationType)
            {
                case NotificationType.None:
                    break;
                case NotificationType.Spoken:
                    spokenNotificationManager.Value.StartSpokenDemo(provideFittingSession.Value.SessionId, side, demoId, cancellationToken);
                    break;
                case NotificationType.Vibration:
                case NotificationType.Acoustic:
                case NotificationType.IndicatorDemonstration:
                    indicatorDemonstrationManager.Value.StartDemo(provideFittingSession.Value.SessionId, side, demoId, cancellationToken);
                    break;
            }
        }

        private bool CanExecuteDemo()
        {
            // Enabled only when no demo is running, the side is not charging, and the side is
            // connected. For example, connected true with charging true gives false.
            return !isDemoRunning && !isBatteryCharging && isInstrumentConnected;
        }

        /// <summary>
        /// Filtered by session only, so a demo started for any side or type in the session disables
        /// this command as well.
        /// </summary>
        private void OnDemoStarted(IndicatorDemoStartedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId)
            {
                UpdateProperty(ref isDemoRunning, true);
            }
        }

        private void OnDemoCompleted(IndicatorDemoCompletedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId)
            {
                UpdateProperty(ref isDemoRunning, false);
            }
        }

        /// <summary>
        /// If the "IsFittingInTheChargerSupported" condition is false, isBatteryCharging keeps its
        /// previous value, which starts as false. Otherwise it takes this side's entry from the
        /// session's charging result.
        /// </summary>
        private void UpdateIsBatteryCharging()
        {
            if (conditionCatalog.Value.IsTrue("IsFittingInTheChargerSupported", null))
            {
                UpdateProperty(ref isBatteryCharging, batteryManager.Value
                    .IsBatteryCharging(provideFittingSession.Value.SessionId)
                    .Value(side));
            }
        }

        /// <summary>
        /// Refreshes the command on every call, even when the value has not changed.
        /// </summary>
        private void UpdateProperty(ref bool property, bool value)
        {
            property = value;

            Command.Refresh();
        }
    }
}
