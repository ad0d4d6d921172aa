using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
// using Galmeria.Phoenix.BusinessLogic.ProgramManager.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;

namespace Galmeria.Phoenix.GenieViews.Reports
{
    /// <summary>
    /// Base ViewModel for the report views
    /// </summary>
    public abstract class ReportViewModelBase : PhoenixViewModelBase
    {
        /// <summary>
        /// Sorting context for sorting acoustic types
        /// </summary>
        private const string AcousticsTypeSortingContext = "AcousticsType";

        /// <summary>
        /// Fitting Session Id.
        /// </summary>
        protected string FittingSessionId { get; set; }

        /// <summary>
        /// Cached culture for reports information.
        /// </summary>
        protected CultureInfo CurrentCulture { get; private set; } = CultureInfo.CurrentCulture;

        /// <summary>
        /// Temporary session manager lazy dependency.
        /// </summary>
        protected Lazy<ITemporarySessionManager> TemporarySessionManager { get; }

        /// <summary>
        /// Acoustics Manager lazy dependency.
        /// </summary>
        protected Lazy<IAcousticsManager> AcousticsManager { get; }

        /// <summary>
        /// Trimmer Manager lazy dependency.
        /// </summary>
        protected Lazy<ITrimmerManager> TrimmerManager { get; }

        /// <summary>
        /// Frequency lowering trimmer helper dependency.
        /// </summary>
        protected Lazy<IFrequencyLoweringTrimmerHelper> FrequencyLoweringTrimmerHelper { get; }

        /// <summary>
        /// Sorting service lazy dependency.
        /// </summary>
        protected Lazy<ISortingService> SortingService { get; }

        /// <summary>
        /// Local controls support lazy dependency.
        /// </summary>
        protected Lazy<ILocalControlsSupport> LocalControlsSupport { get; }

        /// <summary>
        /// Client Information is used for the Header in the report based on the Service Information.
        /// </summary>
        public HierarchicalUIData ClientInformation { get; protected set; }

        /// <summary>
        /// Controls if the application info section should be shown.
        /// For print view, Application Info will be shown ONLY if the model defines local controls that require info about the RF version.
        /// </summary>
        public Boolean ShowAppInfoSection
        {
            get { return GetBackingValue<Boolean>(nameof(ShowAppInfoSection)); }
            set { SetBackingValue(value, nameof(ShowAppInfoSection)); }
        }

        /// <summary>
        /// Friendly report generation owners used to check whether any user session is active.
        /// </summary>
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners = new[]
        {
            TemporarySessionOwner.CommonOwners.Acoustics
        };

        /// <summary>
        /// Laballing of the FrequencyLowering types
        /// </summary>
        private readonly Dictionary<string, string> frequencyLoweringTrimmerLabels = new Dictionary<string, string>
        {
            { "Configuration", "String.ClientReport.ProgramData.FrequencyLowering.Configuration" },
            { "Weight", "String.ClientReport.ProgramData.FrequencyLowering.Weight" },
            { "RetainSource", "String.ClientReport.ProgramData.FrequencyLowering.RetainSource" }
        };

        /// <summary>
        /// Default constructor. Injected dependencies are stored as field members.
        /// </summary>
        protected ReportViewModelBase(IViewModelSupport viewModelSupport, Lazy<ITrimmerManager> trimmerManager, Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper, Lazy<ITemporarySessionManager> temporarySessionManager, Lazy<IAcousticsManager> acousticsManager, Lazy<ISortingService> sortingService, Lazy<ILocalControlsSupport> localControlsSupport)
            : base(viewModelSupport)
        {
            FrequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            TrimmerManager = trimmerManager;
            TemporarySessionManager = temporarySessionManager;
            AcousticsManager = acousticsManager;
            SortingService = sortingService;
            LocalControlsSupport = localControlsSupport;
        }

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        /// <param name="state">Initialization state.</param>
        /// <param name="locale">Current locale.</param>
        public override void Initialize(Object state, String locale)
        {
            base.Initialize(state, locale);

            // Only sessions owned by the acoustics owner count as the report's fitting session;
            // whatever GetFirstActiveSession returns when none is active is stored unchanged.
            FittingSessionId = TemporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            // The culture is resolved after base initialization and falls back to the thread
            // culture when the locale is null or unknown, so report formatting never fails on a
            // bad locale.
            CurrentCulture = GetReportsCurrentCulture(locale);
            // Read once per initialization; the section does not follow later changes to the local
            // controls until Initialize runs again.
            ShowAppInfoSection = LocalControlsSupport.Value.HasAnyWirelessRF;
        }

        /// <summary>
        /// Gets available acoustic options for a given instrument.
        /// </summary>
        /// <param name="instrumentId">Id of the instrument</param>
        /// <returns>Array of acoustic options.</returns>
        protected AcousticOption[] GetAcousticOptions(HipcConfiguration instrumentId)
        {
            return AcousticsManager.Value.GetSelectedAcoustics(instrumentId);
        }

        /// <summary>
        /// Returns the acoustics data for a group
        /// </summary>
        /// <param name="acousticOptions">Acqoustic options.</param>
        /// <param name="instrumentKey">Instrument identification key.</param>
        /// <param name="isCustom">Defines whether instrument configuration is custom.</param>
        /// <param name="locale">Current locale.</param>
        /// <returns>Instrument configuration UI data.</returns>
        protected HierarchicalUIData GetAcousticsData(AcousticOption[] acousticOptions, InstrumentKey instrumentKey, Boolean isCustom, String locale)
        {
            HierarchicalUIData hierarchicalUIData = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.InstrumentData.Acoustics.Header",
                Locale = locale
            };

            // Filtering happens before sorting, so the sorting context only ranks options that
            // will be printed.
            IEnumerable<AcousticOption> printableAcousticOptions = PrintableAcousticsProvider.GetPrintableAcousticOptions(acousticOptions, isCustom);
            // Acoustic types are sorted by their enum name under the "AcousticsType" context, so
            // renaming an enum member changes its sort key.
            IEnumerable<AcousticOption> sortedOptions = SortingService.Value.Sort(
                AcousticsTypeSortingContext,
                printableAcousticOptions,
                o => o.AcousticType.ToString());

            foreach (AcousticOption option in sortedOptions)
            {
                // The description key is versioned by instrument, so the same option value can map
                // to different strings on different instruments.
                String acousticOptionKey = AcousticStringProvider.GetVersionedAcousticOptionKey(instrumentKey, option.Value);
                hierarchicalUIData.Items.Add(new UIDataItem
                {
                    LabelKey = $"String.ClientReport.InstrumentData.{option.AcousticType}.Label",
                    Locale = locale,
                    DescriptionKey = $"String.{acousticOptionKey}"
                });
            }

            return hierarchicalUIData;
        }

        /// <summary>
        /// Returns the acoustics data section for a device that has
        /// inserted acoustic options.
        /// </summary>
        /// <param name="instrumentKey">Instrument identification key.</param>
        /// <param name="locale">Used to localize the strings in the report generation.</param>
        /// <returns>Instrument configuration UI data.</returns>
        protected HierarchicalUIData CreateAcousticsDataSection(InstrumentKey instrumentKey, String locale)
        {
            AcousticOption[] acousticOptions = GetAcousticOptions(instrumentKey?.InstrumentId);
            // A null key gives a null instrument id for both calls; this depends on
            // GetSelectedAcoustics and IsCustom accepting null.
            HierarchicalUIData acousticsUIData = GetAcousticsData(acousticOptions, instrumentKey, (instrumentKey?.InstrumentId).IsCustom(), locale);

            // Check if the instrument has a Smart Speaker Module
            if (instrumentKey?.SmartSpeakerModuleData != null)
            {
                // Add SSM wire length to the group
                acousticsUIData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.ClientReport.InstrumentData.SmartSpeakerModule.WireLength.Label",
                    Locale = locale,
                    Description = instrumentKey.SmartSpeakerModuleData.WireLength.ToFriendlyString(GetLocalizedString("String.Common.SmartSpeakerModule.WireLength.NotPresent", locale))
                });
            }

            return acousticsUIData;
        }

        /// <summary>
        /// Initializes button side data for a provided side
        /// </summary>
        /// <param name="trimmers">Side trimmers.</param>
        /// <param name="instrumentKey">Instrument identification key.</param>
        /// <param name="side">Instrument side.</param>
        /// <param name="locale">Current locale.</param>
        /// <param name="itemPostProcessAction">Action to possibly post process the data item before returning.</param>
        /// <returns>UI data.</returns>
        protected HierarchicalUIData InitializeButtonSideData(Trimmer[] trimmers, InstrumentKey instrumentKey, StrictSide side, String locale, Action<UIDataItem, String> itemPostProcessAction = null)
        {
            HierarchicalUIData buttonSideData = null;

            Boolean hasProgramSwitch = LocalControlsSupport.Value.HasAnyPushButton(side);
            Boolean hasVolumeControl = LocalControlsSupport.Value.HasVolumeControl(side);

            // Returning null rather than an empty group lets callers omit the section for sides
            // with neither buttons nor volume control.
            if (!hasVolumeControl && !hasProgramSwitch)
            {
                return null;
            }

            Boolean hasWheelControl = LocalControlsSupport.Value.HasControlWheel(side);
            // Wheel plus buttons gives "ButtonsAndWheel", wheel alone gives "Wheel", and any case
            // without a wheel gives "Buttons"; each variant needs a matching ".Header"
            // localization key.
            String controlDescription = hasWheelControl ? hasProgramSwitch ? "ButtonsAndWheel" : "Wheel" : "Buttons";
            buttonSideData = new HierarchicalUIData
            {
                Locale = locale,
                LabelKey = "String.Reports.InstrumentData." + controlDescription + ".Header"
            };

            if (hasVolumeControl)
            {
                Trimmer volumeControlTrimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "VolumeControlOnOff");
                // A missing volume control trimmer is reported as Off, not skipped, so the volume
                // row always appears when the side has volume control.
                Boolean isVcEnabled = volumeControlTrimmer != null && PushButtonTrimmerHelper.ExtractTrimmerValue(volumeControlTrimmer);
                Trimmer technicalTrimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "VolumeControlOnOffTechnical", "Technical");
                // The "turn the wheel" wording is used only when the wheel exists and volume
                // control is enabled; otherwise the generic VC label shows with On or Off.
                var volumeControlLabel = hasWheelControl && isVcEnabled
                    ? "String.Reports.InstrumentData.VolumeControl.TurnTheWheel.Label"
                    : "String.Reports.InstrumentData.VC.Label";
                // Post-processing receives the technical trimmer's path, not the on/off trimmer's;
                // when no technical trimmer exists it receives null.
                AddNewLabel($"{volumeControlLabel}", () => isVcEnabled ? "String.Reports.On.Label" : "String.Reports.Off.Label", locale, buttonSideData, itemPostProcessAction, technicalTrimmer?.Path);
            }

            if (hasProgramSwitch)
            {
                CreateReportItem("String.Reports.InstrumentData.ProgramSwitch.Label", "ProgramChangeOnOff", trimmers, side, locale, buttonSideData, itemPostProcessAction);

                // Rechargeable instruments show a fixed Shutdown On row in place of the Mute
                // trimmer row. That row skips post-processing and has an empty trimmer path.
                if (ShouldShowShutdownButton(instrumentKey))
                {
                    AddNewLabel($"String.Reports.InstrumentData.Shutdown.Label", () => "String.Reports.On.Label", locale, buttonSideData, null, "");
                }
                else
                {
                    CreateReportItem("String.Reports.InstrumentData.Mute.Label", "MuteOnOff", trimmers, side, locale, buttonSideData, itemPostProcessAction);
                }

                CreateReportItem("String.Reports.InstrumentData.CallControlSwitch.Label", "CallControlOnOff", trimmers, side, locale, buttonSideData, itemPostProcessAction);
                // Persistent volume control is looked up under the "EndUserSettings" unit, unlike
                // the other button trimmers.
                CreateReportItem("String.Reports.InstrumentData.PersistentVc.Label", "PersistentVolumeControlOnOff", trimmers, side, locale, buttonSideData, itemPostProcessAction, "EndUserSettings");
            }
            return buttonSideData;
        }

        private void CreateReportItem(string labelKey, string trimmerName, Trimmer[] trimmers, StrictSide side, string locale, HierarchicalUIData dataGroup, Action<UIDataItem, string> itemPostProcessAction = null, string unitName = null)
        {
            Trimmer trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, trimmerName, unitName);
            // Rows whose trimmer is absent for this side are left out, so a group can end up with
            // fewer rows than controls.
            if (trimmer != null)
            {
                Boolean isEnabled = PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
                AddNewLabel(labelKey, () => isEnabled ? "String.Reports.On.Label" : "String.Reports.Off.Label", locale, dataGroup, itemPostProcessAction, trimmer.Path);
            }
        }

        /// <summary>
        /// Initializes tapping side data for a provided side
        /// </summary>
        /// <param name="trimmers">Side trimmers.</param>
        /// <param name="side">Instrument side.</param>
        /// <param name="locale">Current locale.</param>
        /// <param name="itemPostProcessAction">Action to possibly post process the data item before returning.</param>
        /// <returns>UI data.</returns>
        protected HierarchicalUIData InitializeTappingSideData(Trimmer[] trimmers, StrictSide side, String locale, Action<UIDataItem, String> itemPostProcessAction = null)
        {
            HierarchicalUIData tapDataGroup = new HierarchicalUIData
            {
                Locale = locale,
                LabelKey = "String.Reports.InstrumentData.TapControl.Header"
            };
            CreateReportItem("String.Reports.InstrumentData.TapCallControl.Label",
                "TapCallControlOnOff", trimmers, side, locale, tapDataGroup,
                itemPostProcessAction, "EndUserSettings");

            // Do not return a tapping data group if no trimmer is available due to the visibility of the tapping data group.
            if (!tapDataGroup.Items.Any())
            {
                return null;
            }

            return tapDataGroup;
        }

        /// <summary>
        /// The description key is passed as a delegate but is evaluated right away, once per item.
        /// </summary>
        private void AddNewLabel(String labelKey, Func<String> descriptionKey, String locale, HierarchicalUIData dataGroup, Action<UIDataItem, String> postProcess = null, String postProcessTrimmerName = "")
        {
            UIDataItem item = new UIDataItem
            {
                LabelKey = labelKey,
                Locale = locale,
                DescriptionKey = descriptionKey()
            };

            // Post-processing runs before the item is added, so changes it makes are in place when
            // the group is rendered.
            postProcess?.Invoke(item, postProcessTrimmerName);

            dataGroup.Items.Add(item);
        }

        /// <summary>
        /// Checks if the instrument should show shutdown button based on whether the instrument is rechargeable
        /// </summary>
        /// <param name="instrumentKey">Instrument identification key.</param>
        /// <returns>True if the shutdown button should be shown, false otherwise</returns>
        protected Boolean ShouldShowShutdownButton(InstrumentKey instrumentKey)
        {
            // Throws if instrumentKey is null, even though other callers in this class allow a
            // null key.
            return instrumentKey.IsRechargeable();
        }

        /// <summary>
        /// Tries to create a culture based on the provided locale.
        /// If that culture does not exist, CurrentCulture is returned.
        /// </summary>
        /// <param name="locale">Used for parsing the culture.</param>
        /// <returns>Culture info.</returns>
        private CultureInfo GetReportsCurrentCulture(String locale)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;

            if (locale != null)
            {
                try
                {
                    currentCulture = CultureInfo.GetCultureInfo(locale);
                }
                catch (CultureNotFoundException exception)
                {
                    // The failure is logged with the invariant culture so the message does not
                    // depend on the locale that failed.
                    exception.Logger<ReportViewModelBase>().Warn(string.Format(CultureInfo.InvariantCulture, "Invalid culture info: {0}", locale), exception);
                }
            }

            return currentCulture;
        }

        protected void CreateFrequencyLoweringInformation(string sessionId, ProgramSlot programSlot, StrictSide side, HierarchicalUIData sideProgram, Trimmer[] trimmers, String locale, Action<UIDataItem, String> itemPostProcessAction = null)
        {
            bool isFrequencyLowering = FrequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(sessionId, TrimmerManager.Value, side, programSlot);
            // The path is built, not looked up, because the on/off state comes from the helper
            // rather than from a trimmer in the list; it only identifies the item for
            // post-processing.
            string trimmerPath = TrimmerPath.Create(SystemPart.PSEUDO, side, programSlot, "FrequencyLowering", "FrequencyLoweringEnable");
            UIDataItem dataItem = AddFrequencyLoweringDataItem(sideProgram, locale, isFrequencyLowering);
            if (itemPostProcessAction != null)
            {
                itemPostProcessAction(dataItem, trimmerPath);
            }
            // Detail rows are added only when frequency lowering is on, so an off program shows
            // the single On/Off row.
            if (isFrequencyLowering)
            {
                List<Trimmer> trimmersToAdd = GetFrequencyLoweringTrimmers(programSlot, side, trimmers);
                foreach (string trimmerName in frequencyLoweringTrimmerLabels.Keys)
                {
                    // Iterating the label dictionary rather than the trimmers keeps the report
                    // order fixed as Configuration, Weight, RetainSource, and ignores frequency
                    // lowering trimmers that have no label. Only the first trimmer per name is
                    // used, so a slot-specific and a slot-less trimmer with the same name depend
                    // on input order.
                    var trimmer = trimmersToAdd.FirstOrDefault(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.GenericPartName) == trimmerName);
                    if (trimmer != null)
                    {
                        UIDataItem subDataItem = AddFrequencyLoweringDetailedDataItem(sideProgram, locale, trimmerName, trimmer.Value);
                        if (itemPostProcessAction != null)
                        {
                            itemPostProcessAction(subDataItem, trimmer.Path);
                        }
                    }
                }
            }
        }

        protected UIDataItem AddFrequencyLoweringDataItem(HierarchicalUIData sideProgram, String locale, bool isFrequencyLoweringOn)
        {
            var dataItem = new UIDataItem
            {
                LabelKey = "String.ClientReport.ProgramData.FrequencyLowering.Label",
                Locale = locale,
                DescriptionKey = isFrequencyLoweringOn ? "String.Reports.On.Label" : "String.Reports.Off.Label"
            };

            sideProgram.Items.Add(dataItem);

            return dataItem;
        }

        protected UIDataItem AddFrequencyLoweringDetailedDataItem(HierarchicalUIData sideProgram, String locale, string trimmerName, string trimmerValue)
        {
            // Builds the description key by appending the raw trimmer value, so "Weight" with
            // value "2" gives "String.ClientReport.ProgramData.FrequencyLowering.Weight.Value.2";
            // each possible trimmer value needs its own localized string. The indexer throws for a
            // name outside the label dictionary, so callers must pass one of its keys.
            var item = string.Format(CultureInfo.InvariantCulture, "{0}.Value.{1}", frequencyLoweringTrimmerLabels[trimmerName], trimmerValue);

            var dataItem = new UIDataItem
            {
                LabelKey = $"{frequencyLoweringTrimmerLabels[trimmerName]}.Label",
                Locale = locale,
                DescriptionKey = item
            };
            sideProgram.Items.Add(dataItem);

            return dataItem;
        }

        protected List<Trimmer> GetFrequencyLoweringTrimmers(ProgramSlot programSlot, StrictSide side, Trimmer[] trimmers)
        {
            // Trimmers with no program slot in their path are treated as shared by every program
            // and are included for any slot.
            return trimmers.Where(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.Unit) == "FrequencyLowering"
               && TrimmerPath.GetPart(t.Path, TrimmerPathKey.Side) == side.ToString()
               && (TrimmerPath.GetPart(t.Path, TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() || string.IsNullOrEmpty(TrimmerPath.GetPart(t.Path, TrimmerPathKey.ProgramSlot)))).ToList();
        }
    }
}
