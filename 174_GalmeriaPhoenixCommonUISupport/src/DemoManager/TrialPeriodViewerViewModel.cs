/*
 * Shows which trial period is applied to the active fitting session and how much trial time
 * remains. A three-state property drives the display: the setter rebuilds the texts at once for
 * Initial, queues them on the animated holders for Applied, and leaves them as they are for
 * Applying. The demo flex support's events move the state between these values, and a connection
 * change re-reads the period and returns to Initial. The applied period is cached in a field, and
 * that field must be updated before the state is set because the setter builds the texts from it.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.CommonUI.MVVM;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    [Export]
    public class TrialPeriodViewerViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;
        private readonly Lazy<IDateTimeProvider> dateTimeProvider;

        /// <summary>
        /// Snapshot read in Initialize, after a completed change and after a connection change. The
        /// state setter builds the period text from it.
        /// </summary>
        private TrialPeriod? currentlyAppliedTrialPeriod;
        
        /// <summary>
        /// The texts are rebuilt or queued before the new state is stored, so they are ready when
        /// the state changes.
        /// </summary>
        public TrialPeriodViewerState TrialPeriodViewerState
        {
            get { return GetBackingValue<TrialPeriodViewerState>(); }
            set
            {
                if (value == TrialPeriodViewerState.Initial)
                {
                    UpdateDynamicStrings(shouldShowNewStringImmediately: true);
                }
                
                if (value == TrialPeriodViewerState.Applied)
                {
                    UpdateDynamicStrings(shouldShowNewStringImmediately: false);
                }
                
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// True when the remaining time, rounded up to whole days, is under seven days.
        /// </summary>
        public bool RemainingTimeLessThanOneWeek
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Set from the applied period after a connection change and set to true whenever a
        /// remaining period is found.
        /// </summary>
        public bool IsTrialPeriodAvailable
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public AnimatedPropertyStateHolder<UIDataItem> TrialPeriodCurrentlyAppliedData
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<UIDataItem>>(); }
            set { SetBackingValue(value); }
        }

        public AnimatedPropertyStateHolder<UIDataItem> RemainingTimeData
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<UIDataItem>>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// The moment the trial expires, or null when no remaining period exists.
        /// </summary>
        public AnimatedPropertyStateHolder<DateTime?> RemainingTimeToolTip
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<DateTime?>>(); }
            set { SetBackingValue(value); }
        }
        
        [ImportingConstructor]
        public TrialPeriodViewerViewModel(IViewModelSupport viewModelSupport, Lazy<IDemoFlexSupport> demoFlexSupport, Lazy<IDateTimeProvider> dateTimeProvider)
            : base(viewModelSupport)
        {
            this.demoFlexSupport = demoFlexSupport;
            this.dateTimeProvider = dateTimeProvider;

            // The holders are created here so that the first state change in Initialize can write
            // to them.
            RemainingTimeData = new AnimatedPropertyStateHolder<UIDataItem>();
            RemainingTimeToolTip = new AnimatedPropertyStateHolder<DateTime?>();
            TrialPeriodCurrentlyAppliedData = new AnimatedPropertyStateHolder<UIDataItem>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // The period must be read before the state is set, because setting Initial builds the
            // texts from this field.
            currentlyAppliedTrialPeriod = demoFlexSupport.Value.GetTrialPeriod(ActiveFittingSessionId);
            TrialPeriodViewerState = TrialPeriodViewerState.Initial;
        }

        private void UpdateCurrentlySetTrialPeriodStrings(bool instantlyShowNewString)
        {
            // The local copy keeps the label tied to the period that applied when it was built,
            // even if the field changes later.
            var currentTrialPeriod = currentlyAppliedTrialPeriod;

            var trialPeriodData = new UIDataItem();
            trialPeriodData.SetResourceLabelDelegate(() =>
            {
                // With no applied period the label stays empty instead of showing a duration.
                if (!currentTrialPeriod.HasValue)
                {
                    return string.Empty;
                }

                string datePart = GetLocalizedString("String.DemoManager.TrialPeriodViewer.SetTo.Format(Duration)");
                // The duration label key comes from the period's name.
                string durationText = GetLocalizedString($"String.DemoManager.TrialPeriodViewer.TrialPeriodDuration.{currentTrialPeriod}.Label");

                return string.Format(datePart, durationText);
            });
            
            if (instantlyShowNewString)
            {
                TrialPeriodCurrentlyAppliedData.CurrentValue = trialPeriodData;
            }
            else
            {
                TrialPeriodCurrentlyAppliedData.StoreNextValue(trialPeriodData);
            }
        }

        private void UpdateRemainingTimeStrings(bool instantlyShowNewString)
        {
            // One read is shared by the header and content delegates, so both describe the same
            // remaining time.
            int? localRemainingTrialPeriod = demoFlexSupport.Value.GetRemainingTrialPeriod(ActiveFittingSessionId);
            var remainingTimeData = new UIDataItem();
            remainingTimeData.SetResourceDelegates(
                () => { return demoFlexSupport.Value.GetRemainingTrialPeriodHeaderString(localRemainingTrialPeriod); },
                () => { return demoFlexSupport.Value.GetRemainingTrialPeriodContentString(localRemainingTrialPeriod); }
            );

            // The expiration is fixed when the texts are updated: the current time plus the
            // remaining seconds.
            DateTime? remainingTimeExpirationDateTime = localRemainingTrialPeriod != null
                ? dateTimeProvider.Value.GetNow().AddSeconds(localRemainingTrialPeriod.Value)
                : null;
            
            if (instantlyShowNewString)
            {
                RemainingTimeData.CurrentValue = remainingTimeData;
                RemainingTimeToolTip.CurrentValue = remainingTimeExpirationDateTime;
            }
            else
            {
                RemainingTimeData.StoreNextValue(remainingTimeData);
                RemainingTimeToolTip.StoreNextValue(remainingTimeExpirationDateTime);
            }

            if (localRemainingTrialPeriod == null)
            {
                RemainingTimeLessThanOneWeek = false;
            }
            else
            {
                IsTrialPeriodAvailable = localRemainingTrialPeriod != null;

                TimeSpan remainingTimeSpan = TimeSpan.FromSeconds(localRemainingTrialPeriod.Value);
                // 518400 seconds is exactly 6 days, which stays 6 after rounding up and gives
                // true. 518401 seconds rounds up to 7 and gives false, so any time beyond six
                // whole days is not counted as less than a week.
                RemainingTimeLessThanOneWeek = Math.Ceiling(remainingTimeSpan.TotalDays) < 7;
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            demoFlexSupport.Value.TrialPeriodChangeRequested += OnTrialPeriodChangeRequested;
            demoFlexSupport.Value.TrialPeriodChanged += OnTrialPeriodChanged;
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            
            demoFlexSupport.Value.TrialPeriodChangeRequested -= OnTrialPeriodChangeRequested;
            demoFlexSupport.Value.TrialPeriodChanged -= OnTrialPeriodChanged;
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
        }

        private void OnTrialPeriodChangeRequested(object sender, TrialPeriodChangeRequestedEvent e)
        {
            // Setting Applying leaves the shown texts unchanged while the change is in progress.
            TrialPeriodViewerState = TrialPeriodViewerState.Applying;
        }

        private void OnTrialPeriodChanged(object sender, TrialPeriodChangedEvent e)
        {
            // The period is re-read before the state is set, so the queued texts describe the new
            // period.
            currentlyAppliedTrialPeriod = demoFlexSupport.Value.GetTrialPeriod(ActiveFittingSessionId);
            TrialPeriodViewerState = TrialPeriodViewerState.Applied;
        }
        
        private void OnConnectedSidesChangedEvent(ConnectedSidesChangedEvent e)
        {
            currentlyAppliedTrialPeriod = demoFlexSupport.Value.GetTrialPeriod(ActiveFittingSessionId);
            // Availability follows the applied period, and returning to Initial shows the new
            // texts at once.
            IsTrialPeriodAvailable = currentlyAppliedTrialPeriod != null;
            TrialPeriodViewerState = TrialPeriodViewerState.Initial;
        }
        
        private void UpdateDynamicStrings(bool shouldShowNewStringImmediately)
        {
            UpdateCurrentlySetTrialPeriodStrings(shouldShowNewStringImmediately);
            UpdateRemainingTimeStrings(shouldShowNewStringImmediately);
        }
    }
}
