/*
 * Runs the client audiogram screen. The office audiogram is loaded into one shared
 * AudiogramSource, and four side objects read from it: the left and right graph and the left and
 * right grid. Commands copy or clear curves per side, save the edits or discard them. Initialize
 * must run after construction, because it initializes the side objects before LoadLatestAudiogram
 * fills the source and refreshes them. ExecuteSaveChanges commits the source and turns each side's
 * Ac, Bc and Ucl curves into office objects for the office client manager. ConfirmClosing asks
 * about pending edits before the view closes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

using IConfirmationService = Galmeria.Phoenix.Application.ApplicationCore.IConfirmationService;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
    [Export(typeof(ClientAudiogramViewModel))]
    public class ClientAudiogramViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// These services are held as Lazy and resolved through .Value only where they are used,
        /// for example officeClientManager only when a save happens.
        /// </summary>
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// All four side objects get this same instance, so an edit made through any command
        /// reaches both graphs and both grids once their UpdateData runs.
        /// </summary>
        private readonly AudiogramSource audiogramSource;
        private readonly AudiogramGraphSideData leftGraphData;
        private readonly AudiogramGraphSideData rightGraphData;
        private readonly AudiogramGridSideData leftGridData;
        private readonly AudiogramGridSideData rightGridData;
        /// <summary>
        /// Built once from the factory in the constructor and read only by LoadLatestAudiogram.
        /// </summary>
        private readonly IAudiogramDataProvider audiogramDataProvider;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        /// <summary>
        /// Stays false until Initialize sets it from the ClientAudiogramSelection feature.
        /// CreateNewAudiogramIsAvailable returns it.
        /// </summary>
        private bool audiogramSelectionIsAvailable;

        /// <summary>
        /// Loading, the created/updated checks and CanExecuteClearAudiogram all iterate this
        /// sequence, so it decides which curve types those steps consider.
        /// </summary>
        public static IEnumerable<AudiogramType> AudiogramTypes
        {
            get
            {
                return AudiogramSupport.AudiologicalConstants.AudiogramTypes/*.Where(type => type != AudiogramType.AvInt): 174's AudiogramType holds no AvInt*/;
            }
        }

        /// <summary>
        /// Only stores the lazy services and builds the side objects. No service Value is resolved
        /// here.
        /// </summary>
        [ImportingConstructor]
        public ClientAudiogramViewModel(
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IFittingSupport> fittingSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IAudiogramGraphConfig> audiogramGraphConfig,
            Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            AudiogramDataProvider.Factory audiogramDataProviderFactory)
            : base(viewModelSupport)
        {
            this.officeClientManager = officeClientManager;
            this.officeLoggingDataManager = officeLoggingDataManager;
            this.confirmationService = confirmationService;
            this.fittingSupport = fittingSupport;
            this.audiogramSource = new AudiogramSource(false);
            // Graph sides also take the event aggregator, preference and graph-config services.
            // Grid sides take only their side and the shared source.
            this.leftGraphData = new AudiogramGraphSideData(StrictSide.Left, audiogramSource, viewModelSupport.EventAggregator, preferenceManager, audiogramGraphConfig, audiogramPreferenceSupport);
            this.rightGraphData = new AudiogramGraphSideData(StrictSide.Right, audiogramSource, viewModelSupport.EventAggregator, preferenceManager, audiogramGraphConfig, audiogramPreferenceSupport);
            this.leftGridData = new AudiogramGridSideData(StrictSide.Left, audiogramSource);
            this.rightGridData = new AudiogramGridSideData(StrictSide.Right, audiogramSource);
            this.audiogramDataProvider = audiogramDataProviderFactory();
            this.displayDateTimeProvider = displayDateTimeProvider;
        }

        /// <summary>
        /// Exposed as AudiogramSideBase so the view binds to the base type whether the side is a
        /// graph or a grid.
        /// </summary>
        public AudiogramSideBase RightGraph => rightGraphData;

        public AudiogramSideBase LeftGraph => leftGraphData;

        public AudiogramSideBase RightGrid => rightGridData;

        public AudiogramSideBase LeftGrid => leftGridData;

        /// <summary>
        /// Written only by UpdateAudiogramModificationDate, which sets null when the source has no
        /// date.
        /// </summary>
        public string AudiogramModificationDate
        {
            get
            {
                return GetBackingValue<string>(nameof(AudiogramModificationDate));
            }
            private set
            {
                SetBackingValue(value, nameof(AudiogramModificationDate));
            }
        }

        /// <summary>
        /// No own state: the getter reads the shared source, so a type change made on the source is
        /// visible here and is announced by AudiogramSourceSelectedAudiogramTypeChanged.
        /// </summary>
        public AudiogramType SelectedAudiogramType
        {
            get
            {
                return audiogramSource.SelectedAudiogramType;
            }
            set
            {
                // The selected type decides which curve the copy-curve and clear-curve commands
                // act on and check.
                audiogramSource.SelectedAudiogramType = value;
                RaisePropertyChanged(nameof(SelectedAudiogramType), nameof(SelectedAudiogramType));
            }
        }

        public UICommand CreateNewAudiogramCommand { get; set; }

        public ICommand SaveChangesCommand { get; private set; }

        public ICommand DiscardChangesCommand { get; private set; }

        public ICommand CopyLeftCurveCommand { get; private set; }

        public ICommand ClearLeftCurveCommand { get; private set; }

        public ICommand ClearLeftAudiogramCommand { get; private set; }

        public ICommand CopyRightCurveCommand { get; private set; }

        public ICommand ClearRightCurveCommand { get; private set; }

        public ICommand ClearRightAudiogramCommand { get; private set; }

        /// <summary>
        /// base.Initialize runs first. CreateNewAudiogramCommand must already exist because Refresh
        /// is called on it at the end, and AddCommands is where it is built.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The side objects are initialized before loading, because LoadLatestAudiogram ends by
            // calling UpdateData on each of them.
            leftGraphData.Initialize();
            rightGraphData.Initialize();
            leftGridData.Initialize();
            rightGridData.Initialize();

            LoadLatestAudiogram();

            // Refresh comes after the flag is set, so the command's availability is evaluated
            // again with the feature state.
            audiogramSelectionIsAvailable = IsFeatureEnabled(FeatureName.ClientAudiogramSelection);
            CreateNewAudiogramCommand.Refresh();
        }

        /// <summary>
        /// Returns true without a dialog when the source has no changes. Otherwise canClose starts
        /// true and is written only by the dialog callbacks, so only a Cancel choice keeps the view
        /// open.
        /// </summary>
        public override bool ConfirmClosing()
        {
            bool canClose = true;
            bool acceptNewSelection = false;
            if (IsFeatureEnabled(FeatureName.ClientAudiogramRadioButtons) && audiogramSource.IsAudiogramChanged)
            {
                // Both radio commands have empty actions; only IsChecked is read. Save is
                // preselected because acceptChangesCmd starts checked.
                UICommand acceptChangesCmd = new UICommand(() => { }) { Id = "AcceptChanges", IsChecked = true, LabelKey = "String.Common.SaveChanges" };
                UICommand revertChangesCmd = new UICommand(() => { }) { Id = "RevertChanges", LabelKey = "String.Common.DiscardChanges" };

                confirmationService.Value.Builder()
                     .WithCommands(new Dictionary<string, Action>
                     {
                         ["Ok"] = () =>
                         {
                             canClose = true;
                             // Ok reads the radio state: checked Save leads to ExecuteSaveChanges,
                             // anything else to ExecuteDiscardChanges.
                             acceptNewSelection = acceptChangesCmd.IsChecked;
                             if (!acceptNewSelection)
                             {
                                 ExecuteDiscardChanges();
                             }
                             else
                             {
                                 ExecuteSaveChanges();
                             }
                         },
                         ["Cancel"] = () =>
                         {
                             // Cancel leaves the edits pending in the source and blocks closing.
                             canClose = false;
                             acceptNewSelection = false;
                         }
                     })
                     .WithTitleAndContentKeys("String.Audiogram.Confirmation.Save.Title", "String.Audiogram.Confirmation.Save.Message")
                     .WithRadioButtons(new UICollection<UICommand>()
                     {
                         acceptChangesCmd,
                         revertChangesCmd
                     })
                     .MakePrimary("Ok")
                     .ShowModal();
            }
            else if (audiogramSource.IsAudiogramChanged)
            {
                // Used when the radio-button feature is off. Yes saves, No discards, and Cancel
                // returns false; both Yes and No leave canClose true.
                confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action>
                    {
                        ["Cancel"] = () => canClose = false,
                        ["No"] = () => ExecuteDiscardChanges(),
                        ["Yes"] = () => ExecuteSaveChanges()
                    },
                    headerKey: "String.Audiogram.Confirmation.Save.Title",
                    contentKey: "String.Audiogram.Confirmation.Save.Message",
                    severity: Application.ApplicationCore.Severity.Warning,
                    isModal: true); // parameter names as 169's IConfirmationService has them (were titleKey/messageKey/hasCancel; the commands give the Cancel button, the fifth argument is true as in this file's other calls)
            }
            return canClose;
        }

        /// <summary>
        /// Uninitializes all four side objects after the base cleanup, which mirrors the four
        /// Initialize calls.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            leftGraphData.Uninitialize();
            rightGraphData.Uninitialize();
            leftGridData.Uninitialize();
            rightGridData.Uninitialize();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            audiogramSource.SelectedAudiogramTypeChanged += AudiogramSourceSelectedAudiogramTypeChanged;
            // Preference events are delivered on the main thread because the handler refreshes
            // graph data.
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            // Removes exactly the handlers added in SubscribeToEvents, so the source and the
            // aggregator no longer call this view model.
            audiogramSource.SelectedAudiogramTypeChanged -= AudiogramSourceSelectedAudiogramTypeChanged;
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        /// <summary>
        /// Each side gets copy-curve, clear-curve and clear-audiogram commands. The copy and clear
        /// curve commands share one can-execute, which needs a curve of the selected type on that
        /// side. The clear-audiogram commands are RelayCommands without Id or label keys.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // Visibility comes from isAvailable, which follows the feature flag and is separate
            // from canExecute.
            CreateNewAudiogramCommand = new UICommand(
                execute: ExecuteCreateNewAudiogram,
                canExecute: CanExecuteCreateNewAudiogram,
                isAvailable: CreateNewAudiogramIsAvailable)
            {
                Id = "CreateNewAudiogram",
                LabelKey = "String.Audiogram.Command.CreateNewAudiogram.Label"
            };

            // Save and discard are both enabled only while the source reports IsAudiogramChanged.
            SaveChangesCommand = new UICommand(
                execute: ExecuteSaveChanges,
                canExecute: CanExecuteSaveChanges)
            {
                Id = "SaveChanges",
                LabelKey = "String.Audiogram.Command.SaveChanges.Label",
                DescriptionKey = "String.ClientAudiogram.Command.SaveChanges.Description"
            };

            DiscardChangesCommand = new UICommand(
                execute: ExecuteDiscardChanges,
                canExecute: CanExecuteDiscardChanges)
            {
                Id = "DiscardChanges",
                LabelKey = "String.Audiogram.Command.DiscardChanges.Label",
                DescriptionKey = "String.ClientAudiogram.Command.DiscardChanges.Description"
            };

            CopyLeftCurveCommand = new UICommand(
                execute: () => ExecuteCopyCurve(StrictSide.Left),
                canExecute: () => CanExecuteCopyOrClearCurve(StrictSide.Left))
            {
                Id = "CopyLeftCurve",
                DescriptionKey = "String.Common.Command.CopyCurve.Left.Description"
            };

            ClearLeftCurveCommand = new UICommand(
                execute: () => ExecuteClearCurve(StrictSide.Left),
                canExecute: () => CanExecuteCopyOrClearCurve(StrictSide.Left))
            {
                Id = "ClearLeftCurve",
                DescriptionKey = "String.Common.Command.ClearCurve.Left.Description"
            };

            ClearLeftAudiogramCommand = new RelayCommand(
                execute: () => ExecuteClearAudiogram(StrictSide.Left),
                canExecute: () => CanExecuteClearAudiogram(StrictSide.Left));

            CopyRightCurveCommand = new UICommand(
                execute: () => ExecuteCopyCurve(StrictSide.Right),
                canExecute: () => CanExecuteCopyOrClearCurve(StrictSide.Right))
            {
                Id = "CopyRightCurve",
                DescriptionKey = "String.Common.Command.CopyCurve.Right.Description"
            };

            ClearRightCurveCommand = new UICommand(
                execute: () => ExecuteClearCurve(StrictSide.Right),
                canExecute: () => CanExecuteCopyOrClearCurve(StrictSide.Right))
            {
                Id = "ClearRightCurve",
                DescriptionKey = "String.Common.Command.ClearCurve.Right.Description"
            };

            ClearRightAudiogramCommand = new RelayCommand(
                execute: () => ExecuteClearAudiogram(StrictSide.Right),
                canExecute: () => CanExecuteClearAudiogram(StrictSide.Right));
        }

        public override string HelpId => "Help.4_Client_Audiogram";

        /// <summary>
        /// Copies the identity and modification date first, then adds curves. A side whose set is
        /// null is skipped, and an empty curve is not added. For example, a left Ac curve with zero
        /// points leaves left Ac absent in the source.
        /// </summary>
        private void LoadLatestAudiogram()
        {
            SideableAudiogramSet audiogramSet = audiogramDataProvider.GetOfficeAudiogram();

            audiogramSource.Id = audiogramSet.Id;
            audiogramSource.ModuleId = audiogramSet.ModuleId;
            audiogramSource.ModificationDate = audiogramSet.ModificationDate;

            foreach (StrictSide side in audiogramSet.Audiograms.Sides)
            {
                foreach (AudiogramType type in AudiogramTypes)
                {
                    if (audiogramSet.Audiograms[side] != null && audiogramSet.Audiograms[side][type].Any())
                    {
                        audiogramSource.AddAudiogram(side, type, audiogramSet.Audiograms[side][type]);
                    }
                }
            }

            // SaveChanges is called right after filling the source, the same call
            // ExecuteSaveChanges uses to commit edits. After that the date text and all four views
            // are refreshed.
            audiogramSource.SaveChanges();
            UpdateAudiogramModificationDate();
            UpdateAudiogramData();
        }

        /// <summary>
        /// Builds parallel arrays where index i of Frequencies belongs with index i of Values. Tags
        /// are added only for tagged points and keyed by frequency. For example, three points with
        /// one tagged give Frequencies and Values of length 3 and MeasurementPointTags of length 1.
        /// Empty input gives three empty arrays.
        /// </summary>
        private static void CopyAudiogramToOfficeAudiogram(IEnumerable<AudiogramPoint> uiAudiogramPoints, OfficeAudiogram officeAudiogram)
        {
            List<OfficeMeasurementPointTag> tags = new List<OfficeMeasurementPointTag>();
            List<double> frequencies = new List<double>();
            List<double> values = new List<double>();
            foreach (AudiogramPoint point in uiAudiogramPoints)
            {
                frequencies.Add(point.Frequency);
                values.Add(point.Value);
                if (point.MeasurementPointTag != null)
                {
                    tags.Add(new OfficeMeasurementPointTag
                    {
                        Frequency = point.Frequency,
                        MeasurementTag = (OfficeAudiogramMeasurementTag)Enum.Parse(typeof(OfficeAudiogramMeasurementTag), point.MeasurementPointTag)
                    });
                }
            }
            officeAudiogram.Frequencies = frequencies.ToArray();
            officeAudiogram.Values = values.ToArray();
            officeAudiogram.MeasurementPointTags = tags.ToArray();
        }

        [LanguageChangeAware]
        private void UpdateAudiogramModificationDate()
        {
            // The date string comes from displayDateTimeProvider, so InvariantCulture only affects
            // inserting it into the localized format's placeholder.
            if (audiogramSource.ModificationDate.HasValue)
            {
                var formatString = GetLocalizedString("String.Audiogram.AudiogramModificationDate.Format(ModificationDate)");
                var formattedDate = displayDateTimeProvider.Value.ToShortDateString(audiogramSource.ModificationDate.Value, false);
                AudiogramModificationDate = String.Format(CultureInfo.InvariantCulture, formatString, formattedDate);
            }
            else
            {
                AudiogramModificationDate = null;
            }
        }

        /// <summary>
        /// Pulls current source state into every side object; called after loading and after
        /// discarding.
        /// </summary>
        private void UpdateAudiogramData()
        {
            leftGraphData.UpdateData();
            rightGraphData.UpdateData();
            leftGridData.UpdateData();
            rightGridData.UpdateData();
        }

        private bool CreateNewAudiogramIsAvailable()
        {
            return audiogramSelectionIsAvailable;
        }

        private bool CanExecuteCreateNewAudiogram()
        {
            return false;
        }

        private void ExecuteCreateNewAudiogram()
        {
        }

        private bool CanExecuteSaveChanges()
        {
            return audiogramSource.IsAudiogramChanged;
        }

        /// <summary>
        /// The activity checks run before audiogramSource.SaveChanges, while the source still tells
        /// original curves apart from edited ones. Both entries can be logged in one save, for
        /// example when left Ac is newly added and right Bc is edited.
        /// </summary>
        private void ExecuteSaveChanges()
        {
            if (AudiogramCreated(audiogramSource))
            {
                officeLoggingDataManager.Value.AddHipaaActivityLog(fittingSupport.Value.ClientId, OfficeHipaaActivityType.CreateAudiogram);
            }

            if (AudiogramAupdatedOrRemoved(audiogramSource))
            {
                officeLoggingDataManager.Value.AddHipaaActivityLog(fittingSupport.Value.ClientId, OfficeHipaaActivityType.UpdateAudiogram); // 242: EditAudiogram is UpdateAudiogram (an existing audiogram updated)
            }

            // One timestamp is used for both the source's ModificationDate and the record's
            // CreationDate, so the displayed date matches the stored one.
            DateTime now = DateTime.Now;
            audiogramSource.ModificationDate = now;
            audiogramSource.SaveChanges();

            OfficeAudiogramData officeAudiogramData = new OfficeAudiogramData
            {
                ModuleId = audiogramSource.ModuleId,
                Id = audiogramSource.Id,
                CreationDate = now,
                Audiogram = new Sideable<OfficeAudiogramSet>()
            };

            // Only the Ac, Bc and Ucl curves are sent, for both sides, and every one of the six
            // gets an OfficeAudiogram object. A side with no curve of a type still produces empty
            // arrays if the source returns an empty sequence for it.
            ObservableSideable<AudiogramSet> audiogram = audiogramSource.Audiogram;
            officeAudiogramData.Audiogram.Left = new OfficeAudiogramSet();
            var left = audiogram.Left;
            officeAudiogramData.Audiogram.Left.ACAudiogram = new OfficeAudiogram();
            CopyAudiogramToOfficeAudiogram(left[AudiogramType.Ac], officeAudiogramData.Audiogram.Left.ACAudiogram);
            officeAudiogramData.Audiogram.Left.BCAudiogram = new OfficeAudiogram();
            CopyAudiogramToOfficeAudiogram(left[AudiogramType.Bc], officeAudiogramData.Audiogram.Left.BCAudiogram);
            officeAudiogramData.Audiogram.Left.UCLAudiogram = new OfficeAudiogram();
            CopyAudiogramToOfficeAudiogram(left[AudiogramType.Ucl], officeAudiogramData.Audiogram.Left.UCLAudiogram);

            officeAudiogramData.Audiogram.Right = new OfficeAudiogramSet();
            var right = audiogram.Right;
            officeAudiogramData.Audiogram.Right.ACAudiogram = new OfficeAudiogram();
            CopyAudiogramToOfficeAudiogram(right[AudiogramType.Ac], officeAudiogramData.Audiogram.Right.ACAudiogram);

            officeAudiogramData.Audiogram.Right.BCAudiogram = new OfficeAudiogram();
            CopyAudiogramToOfficeAudiogram(right[AudiogramType.Bc], officeAudiogramData.Audiogram.Right.BCAudiogram);

            officeAudiogramData.Audiogram.Right.UCLAudiogram = new OfficeAudiogram();
            CopyAudiogramToOfficeAudiogram(right[AudiogramType.Ucl], officeAudiogramData.Audiogram.Right.UCLAudiogram);

            // After the record is handed to the office client manager, only the date text is
            // refreshed; the side objects are not updated here.
            officeClientManager.Value.AddAudiogram(fittingSupport.Value.ClientId, officeAudiogramData);
            UpdateAudiogramModificationDate();
        }

        /// <summary>
        /// Passing AudiogramCreated as the predicate selects the three-parameter overload, because
        /// only that one matches the Func signature.
        /// </summary>
        private static bool AudiogramCreated(AudiogramSource source)
        {
            return CheckAudiogram(source, AudiogramCreated);
        }

        private static bool AudiogramAupdatedOrRemoved(AudiogramSource source)
        {
            return CheckAudiogram(source, AudiogramAupdatedOrRemoved);
        }

        /// <summary>
        /// True for a curve that had no original but has one now. For example, left Ucl was absent
        /// at load and was then entered.
        /// </summary>
        private static bool AudiogramCreated(AudiogramSource source, StrictSide side, AudiogramType type)
        {
            return !source.HasOriginalAudiogram(side, type) && source.HasAudiogram(side, type);
        }

        /// <summary>
        /// True when an original curve exists and has changed, which includes clearing it.
        /// </summary>
        private static bool AudiogramAupdatedOrRemoved(AudiogramSource source, StrictSide side, AudiogramType type)
        {
            return source.HasOriginalAudiogram(side, type) && source.HasAudiogramChanged(side, type);
        }

        /// <summary>
        /// Any stops at the first match, checking Left before Right and the types in AudiogramTypes
        /// order.
        /// </summary>
        private static bool CheckAudiogram(AudiogramSource source, Func<AudiogramSource, StrictSide, AudiogramType, bool> predicate)
        {
            return new[] { StrictSide.Left, StrictSide.Right }
                .Any(side => AudiogramTypes.Any(audiogramType => predicate(source, side, audiogramType)));
        }

        private bool CanExecuteDiscardChanges()
        {
            return audiogramSource.IsAudiogramChanged;
        }

        /// <summary>
        /// The source reverts its own state, and the side objects must be refreshed to show it.
        /// </summary>
        private void ExecuteDiscardChanges()
        {
            audiogramSource.DiscardChanges();
            UpdateAudiogramData();
        }

        private bool CanExecuteCopyOrClearCurve(StrictSide side)
        {
            return audiogramSource.HasAudiogram(side, SelectedAudiogramType);
        }

        /// <summary>
        /// When the flipped side already holds a curve of the selected type, the copy goes through
        /// OverwriteCurve. That method is passed the flipped side for its message key and flips it
        /// back before calling CopyAudiogram. Otherwise CopyAudiogram(side, ...) runs at once
        /// without asking.
        /// </summary>
        private void ExecuteCopyCurve(StrictSide side)
        {
            if (audiogramSource.HasAudiogram(side.Flip(), SelectedAudiogramType))
            {
                OverwriteCurve(side.Flip());
            }
            else
            {
                audiogramSource.CopyAudiogram(side, SelectedAudiogramType);
            }
        }

        private void ExecuteClearCurve(StrictSide side)
        {
            ClearCurve(side);
        }

        /// <summary>
        /// ORs HasAudiogram over all types, so the command is enabled when the side holds a curve
        /// of any type. After the first true result, || skips the remaining HasAudiogram calls.
        /// </summary>
        private bool CanExecuteClearAudiogram(StrictSide side)
        {
            return AudiogramTypes.Aggregate(false, (hasAudiogram, type) => hasAudiogram || audiogramSource.HasAudiogram(side, type));
        }

        private void ExecuteClearAudiogram(StrictSide side)
        {
            ClearAudiogram(side);
        }

        /// <summary>
        /// Keeps the bound SelectedAudiogramType in step when the source changes the type itself.
        /// </summary>
        private void AudiogramSourceSelectedAudiogramTypeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(SelectedAudiogramType), nameof(AudiogramSourceSelectedAudiogramTypeChanged));
        }

        /// <summary>
        /// Yes clears only the selected type on this side; No does nothing. Title and message are
        /// passed as functions, and the Yes action reads SelectedAudiogramType when it runs, not
        /// when the dialog is built.
        /// </summary>
        private void ClearCurve(StrictSide side)
        {
            confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action>
                    {
                        ["No"] = () => { },
                        ["Yes"] = () => audiogramSource.ClearAudiogram(side, SelectedAudiogramType)
                    },
                    () => GetLocalizedString("String.Audiogram.Confirmation.ClearCurve.Title"),
                    () => GetMessage("String.Common.Confirmation.ClearCurve." + side + ".Format(CurveName)", SelectedAudiogramType),
                    Application.ApplicationCore.Severity.Warning,
                    true);
        }

        private void OverwriteCurve(StrictSide side)
        {
            confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action>
                    {
                        ["No"] = () => { },
                        ["Yes"] = () => audiogramSource.CopyAudiogram(side.Flip(), SelectedAudiogramType)
                    },
                    () => GetLocalizedString("String.Audiogram.Confirmation.OverwriteCurve.Title"),
                    () => GetMessage("String.Common.Confirmation.OverwriteCurve." + side + ".Format(CurveName)", SelectedAudiogramType),
                    Application.ApplicationCore.Severity.Warning,
                    true);
        }

        /// <summary>
        /// Yes clears the whole set for the side, every type at once. The message key differs per
        /// side and takes no format argument.
        /// </summary>
        private void ClearAudiogram(StrictSide side)
        {
            confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action>
                    {
                        ["No"] = () => { },
                        ["Yes"] = () => audiogramSource.ClearAudiogramSet(side)
                    },
                    () => GetLocalizedString("String.Audiogram.Confirmation.ClearAudiogram.Title"),
                    () => GetLocalizedString("String.Audiogram.Confirmation.ClearAudiogram." + side + ".Message"),
                    Application.ApplicationCore.Severity.Warning,
                    true);
        }

        /// <summary>
        /// Fills the format's placeholder with the localized type name; for Bc the lookup key is
        /// String.Common.AudiogramType.Bc. CurrentCulture is used here, unlike the invariant
        /// formatting of the date.
        /// </summary>
        private string GetMessage(string formatString, AudiogramType type)
        {
            string localizedString = GetLocalizedString(formatString);
            string unitString = GetLocalizedString("String.Common.AudiogramType." + type);
            return string.Format(CultureInfo.CurrentCulture, localizedString, unitString);
        }

        /// <summary>
        /// The two checks are independent. The curve-points preference refreshes graph data, and
        /// the scale-lines preference refreshes only the graph axes. The grids are not touched by
        /// either.
        /// </summary>
        private void OnPreferenceChanged(PreferenceChangedEvent theEvent)
        {
            if (theEvent.Path.Equals(GraphPreferencePaths.DisplayCurvePointsPath))
            {
                leftGraphData.UpdateData();
                rightGraphData.UpdateData();
            }
            if (theEvent.Path.Equals(GraphPreferencePaths.AudiogramScaleLinesPath))
            {
                leftGraphData.UpdateAxesData();
                rightGraphData.UpdateAxesData();
            }
        }
    }
}
