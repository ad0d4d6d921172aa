/*
 * Builds a per-side data logging summary from logged memory sessions: usage time, wearing time,
 * program advice and volume control items, plus a conversation activity consent choice. Initialize
 * clears stored sessions, reads the renovation feature toggle, sets up side coupling and the two
 * per-side data switches, then lets CreateSummaries decide which summary parts exist and
 * UpdateSummaries fill them. A data logging requery rebuilds and refills the parts, while a
 * selection change only refills them. The renovation toggle decides both which parts are created
 * and which resource keys and formats fill them. Closing clears the session data again and
 * publishes a logging-data-ready event.
 */
namespace Galmeria.Phoenix.GenieViews.DataLoggingSummary
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
// using Galmeria.Phoenix.ApplicationCore.Interface; // dead using (no such namespace)
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.GenieViews.Fitting.Logging.DataLoggingSummary;

    [Export(typeof(DataLoggingSummaryViewModel), IsSingleton = false)]
    public class DataLoggingSummaryViewModel : PhoenixViewModelBase, IContentAware
    {
        /// <summary>
        /// Advice ids with parameters have the form name#param1_param2. AdviceSeparator splits the
        /// name from the parameter list, and ParameterSeparator splits the parameters (see
        /// ResolveParameterizedStrings).
        /// </summary>
        private const char AdviceSeparator = '#', ParameterSeparator = '_';
        private readonly SideCouplingData.Factory sideCouplingDataFactory;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Both sides are created here, so RightSummaries and LeftSummaries never return null.
        /// CreateSummaries only replaces the parts inside each Summary, never the Summary itself.
        /// </summary>
        private readonly ObservableSideable<Summary> summaries = new ObservableSideable<Summary>
        {
            Right = new Summary(),
            Left = new Summary()
        };

        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        /// <summary>
        /// Renovation-mode threshold: an average below 0.016 hours (57.6 seconds) leaves the usage
        /// or wearing label null instead of formatting a time.
        /// </summary>
        private const double MinimumLoggingTimeInHours = 0.016;
        /// <summary>
        /// Set once in Initialize, before CreateSummaries and UpdateSummaries run, because both
        /// branch on it.
        /// </summary>
        private bool isDataLoggingRenovationEnabled;
        /// <summary>
        /// Each advice id becomes a resource key by prefixing this string. For example, id X is
        /// looked up as String.DataLoggingSummary.Advice.X.
        /// </summary>
        private const string AdvicePrefix = "String.DataLoggingSummary.Advice.";

        public SideCouplingData SideCoupling { get; private set; }

        public ObservableSideable<DataLoggingDataSwitchBase> DataLoggingData { get; }

        [Obsolete("This is going to be replaced by LanguageChangeResourcesAttribute")]
        public ObservableCollection<UICommand> ConversationActivityConsent { get; set; }

        public UICommand ConversationActivityConsentOnCommand { get; set; }

        public UICommand ConversationActivityConsentOffCommand { get; set; }

        public bool HasConversationActivity { get; set; }

        public Sideable<bool> InstrumentPresent { get; set; }

        [Obsolete("This is going to be replaced by LanguageChangeResourcesAttribute")]
        public UICommand SelectedConversationActivityConsent
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public Summary RightSummaries => summaries.Right;

        public Summary LeftSummaries => summaries.Left;

        /// <summary>
        /// Filled per side by UpdateSummaries: false when the manager returned no session for that
        /// side, true otherwise.
        /// </summary>
        public ObservableSideable<bool> IsThereMemorySessionForSide { get; private set; } = new ObservableSideable<bool>();

        [ImportingConstructor]
        public DataLoggingSummaryViewModel(
            Lazy<IDataLoggingManager> dataLoggingManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            SideCouplingData.Factory sideCouplingDataFactory,
            DataLoggingDataSwitchBase.Factory dataLoggingDataSwitchFactory)
            : base(viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
            this.selectionSupport = selectionSupport;
            this.sideCouplingDataFactory = sideCouplingDataFactory;
            // One data switch per strict side, built through the injected factory. They are
            // initialized in Initialize and subscribed in SubscribeToEvents.
            DataLoggingData = new ObservableSideable<DataLoggingDataSwitchBase>(
                dataLoggingDataSwitchFactory(StrictSide.Left),
                dataLoggingDataSwitchFactory(StrictSide.Right));
        }

        public override void Initialize()
        {
            // Session data is cleared before base initialization and before any summary is read.
            // CleanupAfterClosing clears it again on close.
            dataLoggingManager.Value.ClearSessionsData();
            base.Initialize();

            isDataLoggingRenovationEnabled = IsFeatureEnabled(FeatureName.Logging_Renovation);
            // IsBinaural is passed as a delegate, not a value, so each invocation reads the
            // selection's current state.
            SideCoupling = sideCouplingDataFactory(() => selectionSupport.Value.IsBinaural, SideCouplingContext.Global); // the default (fitting) context (Fitting -> Global)
            SideCoupling.Initialize();
            DataLoggingData.Left.Initialize();
            DataLoggingData.Right.Initialize();

            // A side counts as present when the selection holds a non-null instrument for it.
            InstrumentPresent = new Sideable<bool>
            {
                Left = selectionSupport.Value.Instruments[StrictSide.Left] != null,
                Right = selectionSupport.Value.Instruments[StrictSide.Right] != null
            };

            // Order matters. The consent commands are set up first, then CreateSummaries builds
            // the empty parts that UpdateSummaries fills, because UpdateSummaries skips every part
            // that is null.
            InitializeConversationActivityConsent();
            CreateSummaries();
            UpdateSummaries();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            SideCoupling.Uninitialize();
            dataLoggingManager.Value.ClearSessionsData();

            // Published after the session data is cleared and carries the active fitting session
            // id.
            PublishEvent(new InstrumentLoggingDataReadyEvent { FittingSessionId = ActiveFittingSessionId });
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            DataLoggingData.Left.SubscribeToEvents();
            DataLoggingData.Right.SubscribeToEvents();

            SubscribeToEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingSelectionChanged);
            SubscribeToEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            DataLoggingData.Left.UnsubscribeFromEvents();
            DataLoggingData.Right.UnsubscribeFromEvents();

            UnsubscribeFromEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingSelectionChanged);
            UnsubscribeFromEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
        }
        /// <summary>
        /// Instrument settings requeries re-run Initialize on both data switches only. The
        /// summaries are rebuilt only on DataLoggingRequerySuggestedEvent.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            DataLoggingData.Left.Initialize();
            DataLoggingData.Right.Initialize();
        }

        public override string HelpId =>
            "Help.70A_Fitting_DataLogging_Summary";

        /// <summary>
        /// True only when the manager lists the summary tool among its available tools.
        /// </summary>
        public bool HasContentToShow => dataLoggingManager.Value.GetAvailableTools().Contains("SummaryTabId");

        private bool isEnabled = true;

        public bool IsEnabled
        {
            get => isEnabled;

            // Raises the property change and IsEnabledChanged only when the value really changes.
            // Assigning the current value does nothing.
            protected set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));

                    IsEnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        public event EventHandler IsEnabledChanged;

        /// <summary>
        /// Both commands can execute only when the conversation activity tool is available. The
        /// collection holds the on command, then the off command, and the consent stored in the
        /// manager picks the initial selection.
        /// </summary>
        private void InitializeConversationActivityConsent()
        {
            HasConversationActivity = dataLoggingManager.Value.GetAvailableTools().Contains(DataLoggingConstants.SpeechActivityTabId);
            ConversationActivityConsentOnCommand = new UICommand(() => ChangeSpeechActivityConsent(true), null, () => HasConversationActivity)
            {
                Id = "YesId",
                LabelKey = "String.DataLoggingSummary.Command.Consent.Label",
            };

            ConversationActivityConsentOffCommand = new UICommand(() => ChangeSpeechActivityConsent(false), null, () => HasConversationActivity)
            {
                Id = "NoId",
                LabelKey = "String.DataLoggingSummary.Command.NoConsent.Label",
            };

            ConversationActivityConsent = new ObservableCollection<UICommand> { ConversationActivityConsentOnCommand, ConversationActivityConsentOffCommand };
            SelectConsentItem(dataLoggingManager.Value.GetConversationActivityConsent());
        }

        /// <summary>
        /// Maps a three-state consent onto the two commands. True selects YesId and checks only the
        /// on command, false selects NoId and checks only the off command, and null selects nothing
        /// and unchecks both.
        /// </summary>
        private void SelectConsentItem(bool? consent)
        {
            SelectedConversationActivityConsent = ConversationActivityConsent.SingleOrDefault(cmd => consent.HasValue && cmd.Id == (consent.Value ? "YesId" : "NoId"));
            // For null consent, both consent ?? false and !consent ?? false evaluate to false,
            // because the lifted negation of null stays null. Null therefore reaches the final
            // branch.
            if (consent ?? false)
            {
                ConversationActivityConsentOnCommand.IsChecked = true;
                ConversationActivityConsentOffCommand.IsChecked = false;
            }
            else if (!consent ?? false)
            {
                ConversationActivityConsentOnCommand.IsChecked = false;
                ConversationActivityConsentOffCommand.IsChecked = true;
            }
            else
            {
                ConversationActivityConsentOnCommand.IsChecked = false;
                ConversationActivityConsentOffCommand.IsChecked = false;
            }
        }

        /// <summary>
        /// A requery can change which tools are available, so the parts are recreated as new
        /// objects before they are refilled.
        /// </summary>
        private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent e)
        {
            CreateSummaries();
            UpdateSummaries();
        }

        /// <summary>
        /// Decides only which parts exist and sets their header keys; UpdateSummaries supplies the
        /// values. In renovation mode each strict side always gets Usage, Advices and
        /// VolumeControl, and gets WearingUsage only when the wearing time counter is available. In
        /// legacy mode each part is created only when its tool id is available and is set to null
        /// otherwise.
        /// </summary>
        private void CreateSummaries()
        {
            var tabs = dataLoggingManager.Value.GetAvailableTools();

            if (isDataLoggingRenovationEnabled)
            {
                StrictSides.Both.ForEach(side =>
                {
                    var SideSummary = summaries[side];

                    SideSummary.WearingUsage = tabs.Contains(DataLoggingConstants.WearingTimeCounterAvailableId) ? new HeaderedUIDataItem
                    {
                        HeaderKey = "String.DataLoggingSummary.Advice.WearingTime.Header"
                    } : null;

                    SideSummary.Usage = new HeaderedUIDataItem
                    {
                        HeaderKey = "String.DataLoggingSummary.Advice.UsageTime.Header"
                    };

                    SideSummary.Advices = new UICollection<UIDataItem>();
                    SideSummary.VolumeControl = new HierarchicalUIData();
                });
            }
            else
            {
                summaries.Sides.ForEach(side =>
                {
                    var SideSummary = summaries[side];

                    SideSummary.WearingUsage = tabs.Contains(DataLoggingConstants.WearingTimeCounterAvailableId) ? new HeaderedUIDataItem
                    {
                        HeaderKey = "String.DataLoggingSummary.UsageLogging.WearingTime.Label"
                    } : null;

                    SideSummary.Usage = tabs.Contains("UsageTabId") ? new HeaderedUIDataItem
                    {
                        HeaderKey = "String.DataLoggingSummary.UsageLogging.OnTime.Label"
                    }
                    : null;

                    SideSummary.Advices = tabs.Contains("UsageTabId") ? new UICollection<UIDataItem>() : null;

                    SideSummary.VolumeControl = tabs.Contains("VolumeControlTabId") ? new HierarchicalUIData()
                    : null;
                });
            }
        }

        [LanguageChangeAware]
        private void UpdateSummaries()
        {
            // Each side's session is requested by its configuration's session id, with 0 for a
            // side whose configuration is null.
            var configurations = dataLoggingManager.Value.GetConfiguration();
            var memorySessions = dataLoggingManager.Value.GetSessions(
                new Sideable<int>
                {
                    Left = configurations.Value(StrictSide.Left)?.SessionId ?? 0,
                    Right = configurations.Value(StrictSide.Right)?.SessionId ?? 0
                });

            foreach (var side in summaries.Sides)
            {
                var memorySession = memorySessions.Value(side);
                var sideConfiguration = configurations.Value(side);

                // For a side without a session, only the flag changes; its summary parts keep
                // whatever they held before.
                if (memorySession == null)
                {
                    IsThereMemorySessionForSide[side] = false;
                    continue;
                }

                var summary = summaries[side];
                IsThereMemorySessionForSide[side] = true;

                // The selected program's summary is found by matching the configured program slot
                // in the session's program list. When all programs are selected, the session-wide
                // SummaryAll is used instead.
                var programIndex = Array.FindIndex(memorySession.Programs, program => program.ProgramSlot == sideConfiguration.ProgramSlot);
                var memorySessionSumary = sideConfiguration.IsAllProgramsSelected ? memorySession.SummaryAll : memorySession.Summaries[programIndex];

                if (summary.Usage != null)
                {
                    // Renovation mode writes Label and Description through SetUsageTimeStrings, or
                    // clears Label below the threshold. Legacy mode always writes Label only, even
                    // for very small averages.
                    if (isDataLoggingRenovationEnabled)
                    {
                        if (memorySessionSumary.AverageProgramUsageTime >= MinimumLoggingTimeInHours)
                        {
                            SetUsageTimeStrings(summary.Usage, memorySessionSumary.AverageProgramUsageTime);
                        }
                        else
                        {
                            summary.Usage.Label = null;
                        }
                    }
                    else
                    {
                        summary.Usage.Label = GetUsageTimeString(memorySessionSumary.AverageProgramUsageTime);
                    }
                }

                if (summary.WearingUsage != null)
                {
                    if (isDataLoggingRenovationEnabled)
                    {
                        if (memorySessionSumary.AverageWearingTime >= MinimumLoggingTimeInHours)
                        {
                            SetUsageTimeStrings(summary.WearingUsage, memorySessionSumary.AverageWearingTime);
                        }
                        else
                        {
                            summary.WearingUsage.Label = null;
                        }
                    }
                    else
                    {
                        summary.WearingUsage.Label = GetUsageTimeString(memorySessionSumary.AverageWearingTime);
                    }
                }

                if (summary.Advices != null)
                {
                    // Cleared before refilling so repeated updates do not accumulate items. Each
                    // advice id becomes one item labeled with its localized prefixed key.
                    summary.Advices.Clear();
                    if (memorySessionSumary.ProgramUsageAdviceIds != null && memorySessionSumary.ProgramUsageAdviceIds.Any())
                    {
                        memorySessionSumary.ProgramUsageAdviceIds.ForEach(
                            advice => summary.Advices.Add(
                                new UIDataItem { Label = GetLocalizedString(AdvicePrefix + advice) }));
                    }
                }

                if (summary.VolumeControl != null)
                {
                    // Label and items are reset first, so a side whose session has no volume
                    // control data ends with an empty volume control part.
                    summary.VolumeControl.Label = null;
                    summary.VolumeControl.Items.Clear();
                    if (memorySession.VolumeControl != null && memorySession.VolumeControl.Any() &&
                        memorySessionSumary.VolumeControlUsageAdviceIds != null)
                    {
                        // VCAverageUsage works as a flag to show the average as the label.
                        // GetVolumeControlAdviceStrings filters it out of the advice items.
                        if (memorySessionSumary.VolumeControlUsageAdviceIds.Contains("VCAverageUsage"))
                        {
                            summary.VolumeControl.Label = isDataLoggingRenovationEnabled
                                ? GetVolumeControlValue(memorySessionSumary.AverageVolumeControlUsage)
                                : GetVolumeControlString(memorySessionSumary.AverageVolumeControlUsage);
                        }

                        // When VCAverageUsage is the only id, the helper returns an empty sequence
                        // and no items are added.
                        if (memorySessionSumary.VolumeControlUsageAdviceIds.Any())
                        {
                            var usages = GetVolumeControlAdviceStrings(memorySessionSumary);
                            usages.ForEach(advice => summary.VolumeControl.Items.Add(
                                                 new UIDataItem { Label = advice }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the ids, minus VCAverageUsage, into plain ids and parameterized ids (those
        /// containing '#'). Localized plain ids come first, followed by the resolved parameterized
        /// ones, so output order can differ from input order. Except also yields only distinct
        /// values: a repeated plain id appears once, while each repeated parameterized id still
        /// produces its own string.
        /// </summary>
        private IEnumerable<string> GetVolumeControlAdviceStrings(Galmeria.Phoenix.BusinessLogic.MemoryDataManager.Summary memorySessionSumary)
        {
            var usageIds = memorySessionSumary.VolumeControlUsageAdviceIds.Where(advice => !advice.Equals("VCAverageUsage")).ToArray();
            if (!usageIds.Any())
            {
                return Enumerable.Empty<string>();
            }

            var parameterizedAdvices = usageIds.Where(advice => advice.Contains(AdviceSeparator)).ToArray();
            var simpleStrings = usageIds?.Except(parameterizedAdvices).Select(id => GetLocalizedString(AdvicePrefix + id)).ToArray();

            var localizedParameterizedAdvice = ResolveParameterizedStrings(parameterizedAdvices);

            return simpleStrings.Concat(localizedParameterizedAdvice);
        }

        /// <summary>
        /// Example: "Low#Quiet_Loud" splits into name "Low" and parameters "Quiet" and "Loud". Each
        /// parameter is localized via String.DataLoggingSummary.Advice.Quiet and .Loud, and the
        /// format key becomes String.DataLoggingSummary.Advice.Low.Format(Param1.Param2). With more
        /// than one '#', only the first segment is the name and only the last supplies parameters.
        /// </summary>
        private IEnumerable<string> ResolveParameterizedStrings(string[] advicesWithParameters)
        {
            if (advicesWithParameters == null || !advicesWithParameters.Any())
            {
                yield break;
            }

            foreach (var adviceWithParameter in advicesWithParameters)
            {
                var splitAdvice = adviceWithParameter.Split(AdviceSeparator);

                var parameterValues = splitAdvice.Last().Split(ParameterSeparator);
                var arguments = parameterValues
                    .Select(parameter => AdvicePrefix + parameter)
                    .Select(GetLocalizedString)
                    .ToArray();

                // Builds "Param1", "Param1.Param2" and so on, one entry per parameter, so the key
                // names how many arguments its format takes.
                var numberOfArguments = string.Join(".", Enumerable.Range(1, parameterValues.Length).Select(num => $"Param{num}"));
                var key = $"{AdvicePrefix}{splitAdvice.First()}.Format({numberOfArguments})";

                // The localized format string receives the already-localized parameter strings as
                // its arguments, in parameter order.
                yield return string.Format(GetLocalizedString(key), arguments);
            }
        }

        /// <summary>
        /// Uses only the Hours and Minutes components of the TimeSpan. For example, 2.5 gives 2
        /// hours 30 minutes (HoursAndMinutes), 0.75 gives 45 minutes (OnlyMinutes), and 3.0 gives 3
        /// hours (OnlyHours). A value of 25.5 gives Hours 1, because the whole day goes into
        /// ts.Days. When both components are zero, no branch runs and Label and Description keep
        /// their previous values.
        /// </summary>
        private void SetUsageTimeStrings(UIDataItem dataItem, double usageTime)
        {
            var ts = TimeSpan.FromHours(usageTime);
            var hours = ts.Hours;
            var minutes = ts.Minutes;

            if (hours > 0 && minutes > 0)
            {
                dataItem.Label = string.Format(CultureInfo.CurrentCulture,
                                               GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.HoursAndMinutes.Format(Hours.Minutes)"),
                                               hours.ToString(CultureInfo.CurrentCulture),
                                               minutes.ToString(CultureInfo.CurrentCulture));

                dataItem.Description = string.Format(
                    CultureInfo.CurrentCulture,
                    GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.HoursAndMinutes.Description"));
            }
            else if (hours == 0 && minutes > 0)
            {
                dataItem.Label = string.Format(CultureInfo.CurrentCulture,
                                               GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyMinutes.Format(Minutes)"),
                                               minutes.ToString(CultureInfo.CurrentCulture));

                dataItem.Description = string.Format(CultureInfo.CurrentCulture,
                                               GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyMinutes.Description"));
            }
            else if (hours > 0 && minutes == 0)
            {
                dataItem.Label = string.Format(CultureInfo.CurrentCulture,
                                               GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyHours.Format(Hours)"),
                                               hours.ToString(CultureInfo.CurrentCulture));

                dataItem.Description = string.Format(CultureInfo.CurrentCulture,
                                               GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.Summary.OnlyHours.Description"));
            }
        }

        /// <summary>
        /// Legacy format with two cases only. Whole hours such as 3.0 use the Hours format with
        /// "3". Anything else, such as 0.5, uses the Hours.Minutes format with "0" and "30". An
        /// average of 0 yields the Hours format with "0".
        /// </summary>
        private string GetUsageTimeString(double usageTime)
        {
            var ts = TimeSpan.FromHours(usageTime);
            var hours = ts.Hours;
            var minutes = ts.Minutes;

            if (minutes == 0)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.UsageTime.Format(Hours)"),
                                     hours.ToString(CultureInfo.CurrentCulture));
            }

            return string.Format(CultureInfo.CurrentCulture,
                                 GetLocalizedString("String.DataLoggingSummary.Advice.UsageLogging.UsageTime.Format(Hours.Minutes)"),
                                 hours.ToString(CultureInfo.CurrentCulture),
                                 minutes.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Renovation-mode label. The numeric pattern comes from the branded
        /// String.NumberFormat.N0.Format(Value) resource and is applied with the current culture.
        /// Only the surrounding resource key differs from GetVolumeControlString.
        /// </summary>
        private string GetVolumeControlValue(double value)
        {
            var numberString = value.ToString(GetBrandedString("String.NumberFormat.N0.Format(Value)"), CultureInfo.CurrentCulture);
            return string.Format(CultureInfo.CurrentCulture, GetLocalizedString("String.DataLoggingSummary.Advice.VolumeControl.Summary.Format(Value)"), numberString);
        }

        /// <summary>
        /// Legacy-mode label, formatted the same way as GetVolumeControlValue but wrapped in the
        /// AverageValue resource.
        /// </summary>
        private string GetVolumeControlString(double value)
        {
            var numberString = value.ToString(GetBrandedString("String.NumberFormat.N0.Format(Value)"), CultureInfo.CurrentCulture);

            return string.Format(CultureInfo.CurrentCulture, GetLocalizedString("String.DataLoggingSummary.Advice.VolumeControl.AverageValue.Format(Value)"), numberString);
        }

        /// <summary>
        /// Refills the existing parts without recreating them, so which parts exist stays as
        /// CreateSummaries last left it.
        /// </summary>
        private void OnDataLoggingSelectionChanged(DataLoggingSelectionChangedEvent e)
        {
            UpdateSummaries();
        }

        /// <summary>
        /// Stores the consent in the manager first, then updates the selection and checked states
        /// so the UI matches the stored value.
        /// </summary>
        private void ChangeSpeechActivityConsent(bool consentGiven)
        {
            dataLoggingManager.Value.SetConversationActivityConsent(consentGiven);
            SelectConsentItem(consentGiven);
        }
    }
}
