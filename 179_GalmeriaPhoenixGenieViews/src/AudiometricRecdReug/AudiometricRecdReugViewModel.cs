/*
 * Drives a two-sided (left and right ear) real-ear view; concrete subclasses supply the data type,
 * loading, saving and import steps through abstract members. The constructor binds a graph, a grid
 * and an origin selector for each side to one RealEarDataSource, and Initialize runs the subclass
 * hooks in a fixed order before the first refresh. Edits raised by the data source are pushed to
 * the affected side's views, saved and counted against incoming RemDataChanged notifications,
 * which otherwise reload everything. Copy and clear are blocked during a remote session, and
 * import has its own session checks; each goes through the confirmation service. On closing, the
 * represcription module may be asked to confirm, and the kind of change is sent to the usage
 * logger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup;
using RealEarDataOrigin = Galmeria.Phoenix.CommonUI.Support.RealEarDataOrigin;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    public abstract class AudiometricRecdReugViewModel : PhoenixViewModelBase, ICanBlockUserInteraction
    {
        /// <summary>
        /// These are held as Lazy, so each service is resolved on its first .Value access rather
        /// than at construction.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        private readonly Lazy<IUsageLogger> usageLogger;

        private int ageInMonths;
        /// <summary>
        /// Counts saves made by this view model. OnRemDataChanged decrements it to decide whether
        /// an incoming notification still needs a reload.
        /// </summary>
        private int updateCounter;
        private bool isStandalone;
        private bool isTelririaProgrammerInRemote;
        /// <summary>
        /// Per-side flag telling Loggify to report the side as imported. It is set from the import
        /// dialog and cleared for a side when that side's data is edited and saved.
        /// </summary>
        private Sideable<bool> isDataImported;
        /// <summary>
        /// Origins selected right after the first load. HasSamePredictedOrigins compares them with
        /// the current selection when the view closes.
        /// </summary>
        private RealEarDataOrigin initialLeftOrigin;
        private RealEarDataOrigin initialRightOrigin;

        protected abstract bool RemDataChanged { get; }
        protected abstract string RealEarDataTool { get; }

        protected AudiometricRecdReugViewModel(Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, Lazy<IConfirmationService> confirmationService, Lazy<IFittingSupport> fittingSupport, Lazy<IClinicalDataManager> clinicalDataManager, Lazy<ISessionManager> sessionManager, Lazy<IOfficeClientManager> officeClientManager, Lazy<IPreferenceManager> preferenceManager, IViewModelSupport viewModelSupport, Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport, Lazy<IReprescriptionModule> represcriptionModule, Lazy<IUsageLogger> usageLogger)
            : base(viewModelSupport)
        {
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.confirmationService = confirmationService;
            this.represcriptionModule = represcriptionModule;
            this.usageLogger = usageLogger;
            isDataImported = new Sideable<bool>
            {
                Left = false,
                Right = false
            };

            FittingSupport = fittingSupport;
            ClinicalDataManager = clinicalDataManager;
            SessionManager = sessionManager;
            OfficeClientManager = officeClientManager;

            DataSource = new RealEarDataSource(false);

            // Each per-side graph, grid and origin object is handed that side's data from the same
            // DataSource. A later Update call only tells them to refresh from it.
            LeftGraph = new RealEarGraphData(DataSource.RealEarData.Left, remoteAssistanceStatus, preferenceManager, viewModelSupport, audiogramPreferenceSupport);
            RightGraph = new RealEarGraphData(DataSource.RealEarData.Right, remoteAssistanceStatus, preferenceManager, viewModelSupport, audiogramPreferenceSupport);

            LeftGrid = new RealEarGridData(DataSource.RealEarData.Left, remoteAssistanceStatus, viewModelSupport);
            RightGrid = new RealEarGridData(DataSource.RealEarData.Right, remoteAssistanceStatus, viewModelSupport);

            LeftOrigins = new RealEarDataOriginsData(DataSource.RealEarData.Left, viewModelSupport);
            RightOrigins = new RealEarDataOriginsData(DataSource.RealEarData.Right, viewModelSupport);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Age must be read before UpdatePredictedValuesInfo runs below, because that method
            // formats the predicted-values text from ageInMonths.
            ageInMonths = ClinicalDataManager.Value.GetBasicPersonalProfile(FittingSupport.Value.SessionId).AgeInMonths;
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            
            // The subclass hooks run before LoadDataSource so the source, views and measurement
            // setup exist when data is loaded.
            InitializeDataSource();
            InitializeGraphs();
            InitializeGrids();
            InitializeOrigins();
            InitializeMeasurementSetup();
            LoadDataSource();
            // Captured after loading so the initial origins reflect stored data; ConfirmClosing
            // later compares against them.
            AssignInitialOrigins();
            UpdatePredictedValuesInfo();
            Update();

            // Read by CanExecuteImportRem, so the import command stays unavailable in a standalone
            // session.
            isStandalone = EvaluateCondition("IsStandalone", FittingSupport.Value.SessionId);
            // Remote mode counts as on when remote assistance is not off, or when the Telriria
            // programmer runs in an offsite session.
            IsAnyRemoteSessionEnabled = !remoteAssistanceStatus.Value.IsOff || isTelririaProgrammerInRemote;
        }

        protected abstract void InitializeDataSource();

        protected abstract void InitializeGraphs();

        protected abstract void InitializeGrids();

        protected abstract void InitializeOrigins();

        protected abstract void InitializeMeasurementSetup();

        protected abstract void LoadDataSource();

        protected abstract void SaveData();

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            LeftGraph.CleanupAfterClosing();
            RightGraph.CleanupAfterClosing();

            LeftGrid.CleanupAfterClosing();
            RightGrid.CleanupAfterClosing();

            LogRealEarDataChanged();
        }

        /// <summary>
        /// The pending action queue is drained first, so RemDataChanged and the origin selections
        /// are read after queued work has run.
        /// </summary>
        public override bool ConfirmClosing(string[] statesToEnter)
        {
            ((ICommand)GetCommand("WaitForPendingEventsInActionQueue")).Execute(null);

            // A represcription cause is only raised when data changed and the origins were not the
            // PredictedFromNalNl2 origin on both sides both at load and now. For example, left
            // changed from predicted to measured gives true if RemDataChanged is true.
            bool shouldConfirmRepresciptionCause = !HasSamePredictedOrigins && RemDataChanged;
            // Because of &&, the represcription module is only consulted when the base class
            // confirms closing.
            var closingConfirmed = base.ConfirmClosing(statesToEnter) && represcriptionModule.Value.ConfirmClosing(true, shouldConfirmRepresciptionCause);

            if (closingConfirmed)
            {
                // Once closing is accepted, the view is made non-interactive for the rest of its
                // life.
                IsInteractive = false;
            }

            return closingConfirmed;
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Instrument settings may change the stored data, so it is reloaded and all views
            // refreshed. The copy and clear commands are re-queried because they depend on which
            // sides hold data.
            LoadDataSource();
            Update();

            ClearLeftCurveCommand.Refresh();
            ClearRightCurveCommand.Refresh();
            CopyLeftCurveCommand.Refresh();
            CopyRightCurveCommand.Refresh();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Every handler added here is removed in UnsubscribeFromEvents; keep the two lists in
            // step when adding one.
            DataSource.RealEarDataChanged += DataSourceRealEarDataChanged;
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            SubscribeToEvent<RemDataChangedEvent>(OnRemDataChanged);
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            SubscribeToEvent<BasicPersonalProfileUpdatedEvent>(OnBasicPersonalProfileUpdated);

            SubscribeToReprescriptionModule();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            DataSource.RealEarDataChanged -= DataSourceRealEarDataChanged;
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            UnsubscribeFromEvent<RemDataChangedEvent>(OnRemDataChanged);
            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            UnsubscribeFromEvent<BasicPersonalProfileUpdatedEvent>(OnBasicPersonalProfileUpdated);

            // Removes the subscription that SubscribeToReprescriptionModule registered under the
            // same Subscriber.RealEar key.
            represcriptionModule.Value.Unsubscribe(Subscriber.RealEar);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Copy commands take IsCopyCurveAvailable as an extra check that subclasses can
            // override. The clear commands are only gated by data presence and remote state.
            CopyLeftCurveCommand = new UICommand(() => ExecuteCopyCurve(StrictSide.Left), () => CanExecuteCopyOrClearCurve(StrictSide.Left), IsCopyCurveAvailable)
            {
                Id = "CopyLeftCurve",
                DescriptionKey = "String.Common.Command.CopyCurve.Left.Description"
            };

            CopyRightCurveCommand = new UICommand(() => ExecuteCopyCurve(StrictSide.Right), () => CanExecuteCopyOrClearCurve(StrictSide.Right), IsCopyCurveAvailable)
            {
                Id = "CopyRightCurve",
                DescriptionKey = "String.Common.Command.CopyCurve.Right.Description"
            };

            ClearLeftCurveCommand = new UICommand(() => ExecuteClearCurve(StrictSide.Left), () => CanExecuteCopyOrClearCurve(StrictSide.Left))
            {
                Id = "ClearLeftCurve",
                DescriptionKey = "String.Common.Command.ClearCurve.Left.Description"
            };

            ClearRightCurveCommand = new UICommand(() => ExecuteClearCurve(StrictSide.Right), () => CanExecuteCopyOrClearCurve(StrictSide.Right))
            {
                Id = "ClearRightCurve",
                DescriptionKey = "String.Common.Command.ClearCurve.Right.Description"
            };

            ShowHelpCommand = new UICommand(ExecuteShowHelp, () => true)
            {
                Id = "Help"
            };

            // Enablement is re-queried in OnRemoteAssistanceOnOffChanged, since it depends on the
            // remote-assistance status.
            ImportRemCommand = new UICommand(ExecuteImportRem, CanExecuteImportRem)
            {
                Id = "ImportRem",
                LabelKey = "String.AudiometricRecdReug.Command.ImportRem.Label"
            };
        }

        protected Lazy<IFittingSupport> FittingSupport { get; }

        public RealEarDataType DataType
        {
            get => GetBackingValue<RealEarDataType>();
            protected set => SetBackingValue(value);
        }

        protected RealEarDataSource DataSource { get; set; }

        protected IEnumerable<RealEarDataOrigin> AvailableDataOrigins { get; set; }

        protected RealEarDataOrigin DataOrigin { get; set; }

        protected Lazy<IClinicalDataManager> ClinicalDataManager { get; }

        protected Lazy<ISessionManager> SessionManager { get; }

        protected Lazy<IOfficeClientManager> OfficeClientManager { get; }

        public double Max => DataSource.Max;

        public double Min => DataSource.Min;

        public RealEarGraphData LeftGraph { get; }

        public RealEarGraphData RightGraph { get; }

        public RealEarGridData RightGrid { get; }

        public RealEarGridData LeftGrid { get; }

        public RealEarDataOriginsData RightOrigins { get; }

        public RealEarDataOriginsData LeftOrigins { get; }

        [LanguageChangeAware]
        public string DataTypeLabelKey { get; protected set; }

        public UICommand CopyLeftCurveCommand { get; private set; }

        public UICommand ClearLeftCurveCommand { get; private set; }

        public UICommand CopyRightCurveCommand { get; private set; }

        public UICommand ClearRightCurveCommand { get; private set; }

        public ICommand ShowHelpCommand { get; private set; }

        public UICommand ImportRemCommand { get; private set; }

        public string PredictedValuesInfo
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public ObservableSideable<DateTime> ModificationDate { get; } = new ObservableSideable<DateTime>();

        public ObservableSideable<bool> HasModificationDate { get; } = new ObservableSideable<bool>();

        public bool IsInteractive
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsAnyRemoteSessionEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Default lets copying happen whenever CanExecuteCopyOrClearCurve allows it; subclasses
        /// may hide copying entirely.
        /// </summary>
        protected virtual bool IsCopyCurveAvailable()
        {
            return true;
        }

        /// <summary>
        /// Runs on every data-source change. It refreshes only the side(s) that changed, omitting
        /// the predicted origin, and persists the change if the source reports one.
        /// </summary>
        private void DataSourceRealEarDataChanged(object sender, EventArgs e)
        {
            void UpdateIsDataImported(StrictSide? side)
            {
                if (side is null or StrictSide.Left)
                {
                    isDataImported.Left = false;
                }
                if (side is null or StrictSide.Right)
                {
                    isDataImported.Right = false;
                }
            }

            // Both sides changed gives null, meaning both are refreshed. Only left changed gives
            // Left. Any case where left did not change gives Right.
            StrictSide? side = DataSource.IsSideChanged(StrictSide.Left)
                ? DataSource.IsSideChanged(StrictSide.Right)
                    ? null
                    : StrictSide.Left
                : StrictSide.Right;

            Update(side, RealEarDataOrigin.PredictedFromNalNl2);

            if (DataSource.IsRealEarDataChanged)
            {
                UpdateIsDataImported(side);
                // SaveData lets the subclass store the data before DataSource.SaveChanges commits
                // it. The counter then records this save for OnRemDataChanged.
                SaveData();
                DataSource.SaveChanges();
                updateCounter++;
            }
        }

        private void UpdateModificationDates()
        {
            // A side counts as having a modification date only if it holds points for the current
            // DataOrigin. The date itself is copied regardless.
            HasModificationDate.Left = DataSource.RealEarData[StrictSide.Left][DataOrigin].Any();
            HasModificationDate.Right = DataSource.RealEarData[StrictSide.Right][DataOrigin].Any();

            ModificationDate.Left = DataSource.RealEarData[StrictSide.Left].ModificationDate;
            ModificationDate.Right = DataSource.RealEarData[StrictSide.Right].ModificationDate;
        }

        /// <summary>
        /// True only when all four values are PredictedFromNalNl2: initial and current origin on
        /// both sides.
        /// </summary>
        private bool HasSamePredictedOrigins => initialLeftOrigin == RealEarDataOrigin.PredictedFromNalNl2 && LeftOrigins.SelectedDataOrigin.Origin == RealEarDataOrigin.PredictedFromNalNl2 &&
                                                initialRightOrigin == RealEarDataOrigin.PredictedFromNalNl2 && RightOrigins.SelectedDataOrigin.Origin == RealEarDataOrigin.PredictedFromNalNl2;

        private void AssignInitialOrigins()
        {
            initialLeftOrigin = DataSource.RealEarData.Left.SelectedRealEarDataOrigin;
            initialRightOrigin = DataSource.RealEarData.Right.SelectedRealEarDataOrigin;
        }

        /// <summary>
        /// Runs from CleanupAfterClosing and logs nothing unless the subclass reports changed data;
        /// each side is reduced to a logging origin name by Loggify.
        /// </summary>
        private void LogRealEarDataChanged()
        {
            if (!RemDataChanged) { return; }

            string tool = RealEarDataTool;
            var leftRealEarDataOrigin = Loggify(StrictSide.Left);
            var rightRealEarDataOrigin = Loggify(StrictSide.Right);

            usageLogger.Value.RealEarDataChanged(leftRealEarDataOrigin, rightRealEarDataOrigin, tool);
        }

        #region Commands

        private bool CanExecuteCopyOrClearCurve(StrictSide side)
        {
            // Both copy and clear need points on the chosen side for the current origin, and are
            // blocked whenever a remote session is on.
            return DataSource.HasRealEarData(side, DataOrigin) && !IsAnyRemoteSessionEnabled;
        }

        /// <summary>
        /// The argument is the source side. Example for CopyLeft: if the right side already has
        /// data, OverwriteCurve(Right) asks first and its Yes copies from Left. Otherwise the left
        /// curve is copied at once.
        /// </summary>
        private void ExecuteCopyCurve(StrictSide side)
        {
            if (DataSource.HasRealEarData(side.Flip(), DataOrigin))
            {
                OverwriteCurve(side.Flip());
            }
            else
            {
                DataSource.CopyRealEarData(side, DataOrigin);
            }
        }

        private void ExecuteClearCurve(StrictSide side)
        {
            ClearCurve(side);
        }

        private void ExecuteShowHelp()
        {
            ((ICommand)GetCommand("OpenHelp")).Execute(HelpId);
        }

        /// <summary>
        /// Reads the live remote-assistance status rather than the cached
        /// IsAnyRemoteSessionEnabled.
        /// </summary>
        private bool CanExecuteImportRem()
        {
            // Importing is allowed only in a non-standalone session with no remote assistance and
            // no Telriria remote programming.
            return !isStandalone && remoteAssistanceStatus.Value.IsOff && !isTelririaProgrammerInRemote;
        }

        private void ExecuteImportRem()
        {
            ImportRemData();
        }

        #endregion

        /// <summary>
        /// Data is cleared only on Yes; No does nothing. The message key includes the side name,
        /// e.g. "String.Common.Confirmation.ClearCurve.Left.Format(CurveName)".
        /// </summary>
        private void ClearCurve(StrictSide side)
        {
            confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                {
                    ["No"] = () => { },
                    ["Yes"] = () => { DataSource.ClearRealEarData(side, DataOrigin); }
                },
                () => GetLocalizedString("String.AudiometricRecdReug.Confirmation.ClearCurve.Title"),
                () => GetMessage("String.Common.Confirmation.ClearCurve." + side + ".Format(CurveName)", DataType),
                Severity.Information);
        }

        /// <summary>
        /// The side argument is the target being overwritten; Yes flips it back to copy from the
        /// other side onto it.
        /// </summary>
        private void OverwriteCurve(StrictSide side)
        {
            confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                {
                    ["No"] = () => { },
                    ["Yes"] = () => { DataSource.CopyRealEarData(side.Flip(), DataOrigin); }
                },
                () => GetLocalizedString("String.AudiometricRecdReug.Confirmation.OverwriteCurve.Title"),
                () => GetMessage("String.Common.Confirmation.OverwriteCurve." + side + ".Format(CurveName)", DataType),
                Severity.Information);
        }

        /// <summary>
        /// Async void: the caller does not wait for the load. If no stored REM data exists for the
        /// client, nothing is shown.
        /// </summary>
        private async void ImportRemData()
        {
            OfficeRemData remData = await OfficeClientManager.Value.LoadLatestRemDataAsync(FittingSupport.Value.ClientId);
            if (remData == null) { return; }

            Sideable<bool> availability = DetectRemDataToImport(remData.MeasurementData);

            // With data on at least one side, Ok records which sides will be imported before the
            // subclass performs the import. Otherwise an information dialog with only Ok is shown.
            if (availability.Right || availability.Left)
            {
                confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                    {
                        ["Ok"] = () =>
                        {
                            isDataImported = availability;
                            TriggerImportRemData();
                        },
                        ["Cancel"] = () => { }
                    },
                    () => GetLocalizedString("String.AudiometricRecdReug.Confirmation.ImportRem.Title"),
                    () => GetImportRemMessage(availability));
            }
            else
            {
                confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                    {
                        ["Ok"] = () => { }
                    },
                    () => GetLocalizedString("String.AudiometricRecdReug.Confirmation.ImportRem.Title"),
                    () => GetImportRemMessage(availability),
                    Severity.Information);
            }
        }

        /// <summary>
        /// Fills the localized format's first placeholder with the localized data type name, whose
        /// key is built from the enum name, e.g. "...Confirmation.DataType.Aided".
        /// </summary>
        private string GetMessage(string formatString, RealEarDataType type)
        {
            string name = GetLocalizedString(formatString);
            string typeName = GetLocalizedString("String.AudiometricRecdReug.Confirmation.DataType." + type);

            return string.Format(CultureInfo.CurrentUICulture, name, typeName);
        }

        /// <summary>
        /// A null spectrum yields an empty collection. Otherwise Frequencies[i] is paired with
        /// Values[i], so Values must be at least as long as Frequencies.
        /// </summary>
        protected static ICollection<AudiologicalPoint> SpectrumToAudiologicalPoints(Spectrum spectrum)
        {
            var audiologicalCollection = new Collection<AudiologicalPoint>();
            if (spectrum is not null)
            {
                for (int i = 0; i < spectrum.Frequencies.Length; i++)
                {
                    audiologicalCollection.Add(new AudiologicalPoint
                    {
                        Frequency = spectrum.Frequencies[i],
                        Value = spectrum.Values[i]
                    });
                }
            }
            return audiologicalCollection;
        }

        private void OnPreferenceChanged(PreferenceChangedEvent theEvent)
        {
            // Only the audiogram scale-lines preference affects this view, by redrawing both graph
            // axes.
            if (theEvent.Path.Equals(GraphPreferencePaths.AudiogramScaleLinesPath))
            {
                LeftGraph.UpdateAxesData();
                RightGraph.UpdateAxesData();
            }
        }

        private void OnRemDataChanged(RemDataChangedEvent e)
        {
            // Skips while earlier local saves still leave the counter above zero. With two saves
            // the first notification drops it to 1 and is skipped, and the second reaches 0 and
            // reloads. With no saves pending, -1 is reset to 0 and the data reloads.
            if (--updateCounter > 0) { return; }
            updateCounter = 0;

            LoadDataSource();
            Update(omitOrigins: RealEarDataOrigin.PredictedFromNalNl2);
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // Same rule as in Initialize, but taken from the event. The commands are then
            // refreshed so their enablement follows the new state.
            IsAnyRemoteSessionEnabled = !e.IsRemoteAssistanceOff || isTelririaProgrammerInRemote;

            CopyLeftCurveCommand.Refresh();
            CopyRightCurveCommand.Refresh();
            ClearLeftCurveCommand.Refresh();
            ClearRightCurveCommand.Refresh();
            ImportRemCommand.Refresh();
        }

        private void OnBasicPersonalProfileUpdated(BasicPersonalProfileUpdatedEvent obj)
        {
            // A profile change can change the age, so the predicted-values text is rebuilt and the
            // data reloaded.
            ageInMonths = ClinicalDataManager.Value.GetBasicPersonalProfile(FittingSupport.Value.SessionId).AgeInMonths;

            UpdatePredictedValuesInfo();
            LoadDataSource();
            Update();
        }

        protected abstract Sideable<bool> DetectRemDataToImport(Sideable<OfficeRealEarMeasurement> remData);

        protected abstract void TriggerImportRemData();

        protected abstract string GetImportRemMessage(Sideable<bool> availability);

        /// <summary>
        /// The cause is chosen from DataType at subscription time: Aided maps to REMCurvesAided and
        /// any other type to REMCurvesUnaided.
        /// </summary>
        private void SubscribeToReprescriptionModule()
        {
            var cause = DataType == RealEarDataType.Aided
                ? ReprescriptionCause.REMCurvesAided
                : ReprescriptionCause.REMCurvesUnaided;

            var subscription = new Subscription
            {
                Subscriber = Subscriber.RealEar,
                ReprescriptionMethod = ReprescriptionMethod.APriori,
                KnownCauses = new[] {cause},
                ReprescriptionCause = cause
            };

            represcriptionModule.Value.Subscribe(subscription);
        }

        /// <summary>
        /// A null side refreshes both sides. The origins in omitOrigins are passed on to each
        /// view's UpdateData, and modification dates are always recomputed for both sides.
        /// </summary>
        private void Update(StrictSide? side = null, params RealEarDataOrigin[] omitOrigins)
        {
            bool updateLeft = side is null or StrictSide.Left;
            bool updateRight = side is null or StrictSide.Right;

            if (updateLeft) { LeftGraph.UpdateData(StrictSide.Left, omitOrigins); }
            if (updateRight) { RightGraph.UpdateData(StrictSide.Right, omitOrigins); }

            if (updateLeft) { LeftGrid.UpdateData(StrictSide.Left, omitOrigins); }
            if (updateRight) { RightGrid.UpdateData(StrictSide.Right, omitOrigins); }

            if (updateLeft) { LeftOrigins.UpdateData(StrictSide.Left, omitOrigins); }
            if (updateRight) { RightOrigins.UpdateData(StrictSide.Right, omitOrigins); }

            UpdateModificationDates();
        }

        [LanguageChangeAware]
        protected void UpdatePredictedValuesInfo()
        {
            // The format's placeholder receives the client's localized age name derived from
            // ageInMonths.
            var predictedValuesInfoFormat = GetLocalizedString("String.AudiometricRecdReug.PredictedValuesInfo.Format(Age)");
            string age = PersonalProfileAgeGroupDefinition.GetLocalizedClientAgeName(ageInMonths, null, null);

            PredictedValuesInfo = string.Format(CultureInfo.CurrentUICulture, predictedValuesInfoFormat, age);
        }

        /// <summary>
        /// Imported wins over everything. Otherwise the side is Predicted when its selected origin
        /// is PredictedFromNalNl2, and Measured in all other cases, including missing data. The
        /// enum name is returned as text.
        /// </summary>
        private string Loggify(StrictSide side)
        {
            var realEarData = DataSource?.RealEarData?.ToSideable.Value(side);

            return
                (isDataImported.Value(side)
                    ? RealEarDataLoggingOrigin.ImportedFromRem
                    : realEarData is not null && realEarData.SelectedRealEarDataOrigin == RealEarDataOrigin.PredictedFromNalNl2
                        ? RealEarDataLoggingOrigin.Predicted
                        : RealEarDataLoggingOrigin.Measured).ToString();
        }
    }
}
