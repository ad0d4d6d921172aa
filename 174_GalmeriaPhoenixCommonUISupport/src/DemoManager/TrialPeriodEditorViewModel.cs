/*
 * Lets the user pick a trial period for the demo instruments of the active fitting session and
 * shows when the current trial period will expire. One command is built for each period that the
 * demo flex support offers. Running a command marks the view as applying and sends the period to
 * the support. The support's change-requested and changed events then start and stop a performance
 * sensor and queue the new texts. Whether the commands can run is worked out from fields that
 * Initialize and the connection handler recompute, so each handler that changes one of those
 * inputs must refresh the commands afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.MVVM;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    [Export]
    public class TrialPeriodEditorViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Every label and format key built in this class starts with this prefix.
        /// </summary>
        private const string ToolKeysPrefix = "String.DemoManager.TrialPeriodEditor";

        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;

        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;

        private readonly Lazy<IDateTimeProvider> dateTimeProvider;

        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

        private readonly Lazy<ISelectionSupport> selectionSupport;

        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;

        private readonly Lazy<Phoenix.ApplicationService.LoggingService.ILogging<TrialPeriodEditorViewModel>> logging;

        /// <summary>
        /// Created when a change is requested and disposed when the change completes, so it
        /// measures how long applying a period takes. It is kept in a field because the two events
        /// arrive in separate handlers.
        /// </summary>
        private Phoenix.ApplicationService.LoggingService.IPerformanceSensor demoFlexTrialChangingPeriodSensor;

        /// <summary>
        /// Read once in Initialize and not updated by any handler here; while it is true, every
        /// trial period command is disabled.
        /// </summary>
        private bool isTelririaProgrammerInRemote;

        /// <summary>
        /// True when each side's selection matches its connection state. For example, left selected
        /// and connected with right neither selected nor connected gives true, while left selected
        /// but not connected gives false.
        /// </summary>
        private bool allSelectedConnected;

        /// <summary>
        /// True for a binaural selection in which exactly one instrument is a demo flex instrument
        /// and that instrument's side is connected. This lets the commands run even when the
        /// selection and the connections do not fully match.
        /// </summary>
        private bool mixedCaseScenarioOnlyDemoInstrumentConnected;

        /// <summary>
        /// True from the moment a period is sent until TrialPeriodChanged or a connection change
        /// resets it. Its change event refreshes the commands, so they are disabled while a period
        /// is being applied.
        /// </summary>
        public AnimatedPropertyStateHolder<bool> IsApplyingTrialPeriodHolder
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<bool>>(); }
            private set { SetBackingValue(value); }
        }

        public UIDataItem TrialPeriodSelectorHeader
        {
            get { return GetBackingValue<UIDataItem>(); }
            private set { SetBackingValue(value); }
        }

        public UICollection<UICommand> TrialPeriodCommands
        {
            get { return GetBackingValue<UICollection<UICommand>>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Animated holder, so a new text can be queued with StoreNextValue instead of replacing
        /// the shown one at once.
        /// </summary>
        public AnimatedPropertyStateHolder<UIDataItem> AdditionalInfoHolder
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<UIDataItem>>(); }
            private set { SetBackingValue(value); }
        }
        
        /// <summary>
        /// The holders are created here so that the handlers and Initialize never find them null.
        /// Logging is optional in composition and defaults to null.
        /// </summary>
        [ImportingConstructor]
        public TrialPeriodEditorViewModel(IViewModelSupport viewModelSupport, Lazy<IDemoFlexSupport> demoFlexSupport, 
            Lazy<IKnowConnectedSides> knowConnectedSides, Lazy<IDateTimeProvider> dateTimeProvider, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, 
            Lazy<ISelectionSupport> selectionSupport, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            [Instance(IsOptional = true)] Lazy<Phoenix.ApplicationService.LoggingService.ILogging<TrialPeriodEditorViewModel>> logging = null)
            : base(viewModelSupport)
        {
            TrialPeriodCommands = new UICollection<UICommand>();
            IsApplyingTrialPeriodHolder = new AnimatedPropertyStateHolder<bool>();
            AdditionalInfoHolder = new AnimatedPropertyStateHolder<UIDataItem>();

            this.demoFlexSupport = demoFlexSupport;
            this.knowConnectedSides = knowConnectedSides;
            this.dateTimeProvider = dateTimeProvider;
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.selectionSupport = selectionSupport;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.logging = logging;
        }

        public override void Initialize()
        {
            base.Initialize();
            // This condition gates every command through the flag described above.
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");

            IsApplyingTrialPeriodHolder.CurrentValue = false;
            TrialPeriodSelectorHeader = new UIDataItem { LabelKey = $"{ToolKeysPrefix}.TrialPeriodDuration.Header.Label" };
            // Takes a fresh snapshot of the remaining period for the expiration text.
            AdditionalInfoHolder.CurrentValue = CreateAdditionalInfoWithCurrentData();
            
            // The command enablement reads these two flags, so they are derived from the current
            // selection and connections before the view is used.
            UpdateAreAllSelectedConnected();
            UpdateMixedCaseScenarioOnlyDemoInstrumentConnected();
        }

        private void InitializeTrialPeriodSelectorCommands()
        {
            // The query yields one command for each available period. AddRange enumerates it once,
            // so each command and its closure are created a single time.
            IEnumerable<UICommand> commands = demoFlexSupport.Value.GetAvailableTrialPeriods().Select((trialPeriod) =>
            {
                // The enablement lambda reads the fields each time it is evaluated. A change
                // therefore shows only after Refresh, which is why the event handlers below
                // refresh every command.
                return new UICommand(() => { ExecuteTrialPeriodSelectedCommand(trialPeriod); },
                    () => !IsApplyingTrialPeriodHolder.CurrentValue && !remoteAssistanceStatus.Value.IsVisitStarted
                                                                    && remoteAssistanceStatus.Value.IsOff
                                                                    && !isTelririaProgrammerInRemote
                                                                    && (allSelectedConnected || mixedCaseScenarioOnlyDemoInstrumentConnected))
                {
                    // The id and the label key both come from the period's name, so the key takes
                    // the form "<prefix>.TrialPeriodDuration.<name>.Label".
                    Id = trialPeriod.ToString(),
                    LabelKey = $"{ToolKeysPrefix}.TrialPeriodDuration.{trialPeriod}.Label"
                };
            });

            TrialPeriodCommands.AddRange(commands);
        }

        private void ExecuteTrialPeriodSelectedCommand(TrialPeriod trialPeriod)
        {
            // The flag is set before the call so that its change event disables the commands while
            // the period is applied. OnTrialPeriodChanged or OnConnectedSidesChanged clears it
            // again.
            IsApplyingTrialPeriodHolder.CurrentValue = true;
            demoFlexSupport.Value.SetTrialPeriod(ActiveFittingSessionId, trialPeriod);
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            InitializeTrialPeriodSelectorCommands();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // The trial period events are plain .NET events on the support, while the other two go
            // through the base class's event subscription. UnsubscribeFromEvents removes each
            // handler added here.
            demoFlexSupport.Value.TrialPeriodChangeRequested += OnTrialPeriodChangeRequested;
            demoFlexSupport.Value.TrialPeriodChanged += OnTrialPeriodChanged;
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChangedEvent);
            IsApplyingTrialPeriodHolder.CurrentValueChanged += IsApplyingTrialPeriodHolder_CurrentValueChanged;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            demoFlexSupport.Value.TrialPeriodChangeRequested -= OnTrialPeriodChangeRequested;
            demoFlexSupport.Value.TrialPeriodChanged -= OnTrialPeriodChanged;
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChangedEvent);
            IsApplyingTrialPeriodHolder.CurrentValueChanged -= IsApplyingTrialPeriodHolder_CurrentValueChanged;
        }

        private void OnTrialPeriodChangeRequested(object sender, TrialPeriodChangeRequestedEvent e)
        {
            // A sensor still running from an earlier request is disposed first, so only the newest
            // request is measured.
            demoFlexTrialChangingPeriodSensor?.Dispose();
            demoFlexTrialChangingPeriodSensor = logging.Value.CreatePerformanceSensor("UIPerformance:DemoFlexChangingTrialPeriod"); 
        }
        
        private void OnTrialPeriodChanged(object sender, TrialPeriodChangedEvent e)
        {
            // Ends the measurement that the change request started.
            demoFlexTrialChangingPeriodSensor?.Dispose();
            // Both values are queued on the animated holders rather than set directly, unlike the
            // immediate reset done on a connection change.
            IsApplyingTrialPeriodHolder.StoreNextValue(false);
            AdditionalInfoHolder.StoreNextValue(CreateAdditionalInfoWithCurrentData());
        }
        
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // A connection change resets the view at once. It clears the applying flag, rebuilds
            // the text and recomputes both enablement flags before the refresh, because the
            // commands read those flags.
            IsApplyingTrialPeriodHolder.CurrentValue = false;
            AdditionalInfoHolder.CurrentValue = CreateAdditionalInfoWithCurrentData();
            UpdateAreAllSelectedConnected();
            UpdateMixedCaseScenarioOnlyDemoInstrumentConnected();
            TrialPeriodCommands?.ForEach(x => x.Refresh());
        }

        private void OnRemoteAssistanceStateChangedEvent(RemoteAssistanceStateChangedEvent _)
        {
            // Remote assistance visit and on/off state take part in the enablement check, so the
            // commands are re-evaluated here.
            TrialPeriodCommands?.ForEach(x => x.Refresh());
        }
        
        /// <summary>
        /// Runs whenever the applying flag changes, whether it was set directly or through a queued
        /// value, so that the commands enable or disable to match.
        /// </summary>
        private void IsApplyingTrialPeriodHolder_CurrentValueChanged(object sender, EventArgs<bool> e)
        {
            TrialPeriodCommands?.ForEach(x => x.Refresh());
        }

        private UIDataItem CreateAdditionalInfoWithCurrentData()
        {
            int? remainingTrialPeriodInSeconds;
            // The remaining period is read once, when the item is built, and the time taken by the
            // read is measured.
            using (logging.Value.CreatePerformanceSensor("UIPerformance:DemoFlexGettingTrialPeriod"))
            {
                remainingTrialPeriodInSeconds = demoFlexSupport.Value.GetRemainingTrialPeriod(ActiveFittingSessionId);
            }

            var additionalData = new UIDataItem();
            // The description delegate runs when the text is resolved. It adds the snapshot
            // seconds to the time at that moment, so with 172800 remaining seconds the date shown
            // is two days after resolution, as a short date without century.
            additionalData.SetResourceDelegates(
                $"{ToolKeysPrefix}.AdditionalInfo.Label".GetStringResolver(), // 172 holds it as the string extension 
                () =>
                {
                    string formattingString = GetLocalizedString($"{ToolKeysPrefix}.AdditionalInfo.Description.Format(ExpirationDateFormatter)");
                    // With no remaining period, the placeholder in the outer format is filled with
                    // an empty string, so the description appears without an expiration sentence.
                    if (!remainingTrialPeriodInSeconds.HasValue)
                    {
                        return string.Format(formattingString, string.Empty);
                    }

                    string expirationDateFormat = GetLocalizedString($"{ToolKeysPrefix}.AdditionalInfo.Description.DatePresenter.Format(ExpirationDate)");
                    DateTime expirationDate = dateTimeProvider.Value.GetNow().AddSeconds(remainingTrialPeriodInSeconds.Value);
                    string expirationDateString = displayDateTimeProvider.Value.ToShortDateString(expirationDate, shouldIncludeCentury: false);
                    string expirationDateSentence = string.Format(expirationDateFormat, expirationDateString);
       
                    // The leading space keeps the expiration sentence apart from the text before
                    // the placeholder.
                    return string.Format(formattingString, $" {expirationDateSentence}");
                });
            return additionalData;
        }

        /// <summary>
        /// Each side compares "has a selected instrument" with "is connected", so two sides that
        /// are both absent also count as matching.
        /// </summary>
        private void UpdateAreAllSelectedConnected()
        {
            allSelectedConnected = selectionSupport.Value.HasLeftInstrument == knowConnectedSides.IsConnected(StrictSide.Left)
                                   && selectionSupport.Value.HasRightInstrument == knowConnectedSides.IsConnected(StrictSide.Right);
       }
        
        private void UpdateMixedCaseScenarioOnlyDemoInstrumentConnected()
        {
            // Collects the sides whose instrument exists and is a demo flex instrument. For
            // example, a binaural selection with a demo instrument on the left and a regular one
            // on the right gives the left side; that yields true if the left is connected and
            // false if only the right is.
            var instruments = selectionSupport.Value.Instruments.SidesWhere(x => x != null && x.IsDemoFlexInstrument)
                                                                .ToList();
            mixedCaseScenarioOnlyDemoInstrumentConnected = selectionSupport.Value.IsBinaural 
                                                           && instruments.Count == 1
                                                           && instruments.Intersect(knowConnectedSides.Value.ConnectedSides).Any();
        }
    }
}
