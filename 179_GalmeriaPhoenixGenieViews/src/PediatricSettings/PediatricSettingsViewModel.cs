/*
 * Drives a pediatric fitting settings dialog for the current fitting session. Initialize loads the
 * pediatric client, creates one PediatricsSettingsSide per available side, and fetches prescribed
 * trimmer values for the paths those sides query. It then builds rows whose Items hold the right
 * cell at index 0 and the left cell at index 1. Each trimmer change compares current values
 * against the prescribed ones and sets hasSettingsChanged, which gates the Set Prescribed command
 * and, with ZENTATRA enabled, the Close label and the inline banner. Title and subtitle are
 * composed from the patient's age and the client's age boundaries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using JetBrains.Annotations;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    [Export(new[] { typeof(PediatricSettingsViewModel) }, IsSingleton = false)]
    public class PediatricSettingsViewModel : PhoenixViewModelBase
    {
        // Dependencies arrive wrapped in Lazy, so none is resolved until its Value is first read.
        private readonly Lazy<IProgramManager> programManager;

        private readonly Lazy<IOfficeClientManager> officeClientManager;

        private readonly Lazy<IConfirmationService> confirmationService;

        private readonly Lazy<INavigationControl> organizerAndTaskPane;

        private readonly Lazy<ISelectionSupport> selectionSupport;

        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;

        // Called with a side in Initialize to build that side's settings object.
        private readonly PediatricsSettingsSide.Factory pediatricsSettingsSideFactory;

        private readonly Lazy<ISortingService> sortingService;

        private readonly Lazy<IPreferenceManager> preferenceManager;

        // Keys passed to the sorting service, so feature rows and information rows are ordered
        // independently.
        private const string FeaturesItemsSortingContext = "PediatricSettings.Features";

        private const string InformationItemsSortingContext = "PediatricSettings.Information";

        // Per-side program configuration, read in InitializePrograms before the Program row is
        // built, because GetProgramName indexes into it.
        private Sideable<InstrumentPrograms> programsConfiguration;

        // Active program slot; its program index selects which slot configuration GetProgramName
        // shows.
        private ProgramSlot programSlot;

        // Fetched once in Initialize and kept as the reference for CheckIfSettingsChanged and
        // ExecuteSetPrescribed.
        private Trimmer[] prescribedTrimmers;

        // Stays null when the session has no pediatric client; Initialize then closes before any
        // collection is created.
        private PediatricClient pediatricClient;

        public ObservableSideable<PediatricsSettingsSide> Sides { get; set; }

        // In ZENTATRA mode every feature row lands here, and InitializeSideableData projects this
        // collection into RightSettings and LeftSettings.
        public UICollection<HierarchicalUIData> SettingsItems { get; private set; }

        // Created only when the right side is available; InitializeSideData skips a null
        // collection.
        public UICollection<UIDataItem> RightSettings { get; private set; }

        public UICollection<UIDataItem> LeftSettings { get; private set; }

        public UICollection<HierarchicalUIData> DirectionalityItems { get; private set; }

        public UICollection<HierarchicalUIData> FeaturesItems { get; private set; }

        public UICollection<HierarchicalUIData> InformationItems { get; private set; }

        public UICollection<UIDataItem> RightInformationItems { get; private set; }

        public UICollection<UIDataItem> LeftInformationItems { get; private set; }

        // Right header first and left second, matching the index order of each row's Items.
        public UICollection<UIDataItem> ColumnsHeadersItems { get; private set; }

        public IUICommand SetPrescribedCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public UICommand CloseCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public IUICommand CancelCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        // True only when the collection exists, is non-empty and at least one row is available.
        public bool ShowDirectionalityItems
        {
            get
            {
                if (DirectionalityItems != null && DirectionalityItems.Count > 0)
                {
                    return DirectionalityItems.Any((HierarchicalUIData i) => i.IsAvailable);
                }

                return false;
            }
        }

        public bool ShowFeaturesItems
        {
            get
            {
                if (FeaturesItems != null && FeaturesItems.Count > 0)
                {
                    return FeaturesItems.Any((HierarchicalUIData item) => item.IsAvailable);
                }

                return false;
            }
        }

        public bool ShowSettingsItems
        {
            get
            {
                if (SettingsItems != null && SettingsItems.Count > 0)
                {
                    return SettingsItems.Any((HierarchicalUIData item) => item.IsAvailable);
                }

                return false;
            }
        }

        // Reports false when no pediatric client was found.
        public bool TransitionedToDifferentAgeGroup
        {
            get
            {
                return pediatricClient?.TransitionedToDifferentAgeGroup ?? false;
            }
        }

        // Coupling needs both a left and a right instrument selected.
        public bool IsSideCouplingAvailable
        {
            get
            {
                return selectionSupport.Value.HasLeftInstrument && selectionSupport.Value.HasRightInstrument;
            }
        }

        // Picks the title and subtitle variant and decides whether Initialize refreshes the
        // banner.
        public bool HasPediatricInstrument
        {
            get
            {
                return pediatricClient.HasPediatricInstrument();
            }
        }

        // Task names during which the settings controls are disabled.
        private readonly string[] toolsBlacklist = new string[1] { "InSituAudiometry" };

        // Rows whose availability also depends on whether the microphone is available in the
        // current program.
        private readonly List<string> trimmersAffectedByMicrophoneState = new List<string> { "BeamFormerPattern", "BeamFormerAndNoiseReductionTransitionPFM", "NoiseManagement", "NoiseReductionAttenuationInSimplePFM", "NoiseReductionAttenuationInComplexPFM", "BinauralNoiseManagement" };

        // Rows hidden entirely when support-in-noise is reported available.
        private readonly string[] advancedNoiseSuppressionTrimmers = new string[] { "BeamFormerAndNoiseReductionTransitionPFM", "NoiseReductionAttenuationInSimplePFM", "NoiseReductionAttenuationInComplexPFM", "BinauralNoiseManagement" };

        // Set by InitializeEnabledForCurrentTask; it disables the side controls and the Set
        // Prescribed command.
        private bool disableSettingsItems;

        // Recomputed by CheckIfSettingsChanged; true once any writable trimmer differs from its
        // prescribed value.
        private bool hasSettingsChanged;

        // Reads the feature toggle on every access rather than caching it.
        public bool ZentatraIsEnabled => IsFeatureEnabled(FeatureName.ZENTATRA);

        protected Lazy<ITrimmerManager> TrimmerManager { get; private set; }

        protected Lazy<IClinicalDataManager> ClinicalDataManager { get; private set; }

        protected Lazy<IFittingSupport> FittingSupport { get; private set; }

        // Only stores dependencies; no Lazy value is resolved here, so all data loading waits for
        // Initialize.
        [ImportingConstructor]
        public PediatricSettingsViewModel(Lazy<IProgramManager> programManager, Lazy<ITrimmerManager> trimmerManager, Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IOfficeClientManager> officeClientManager, Lazy<IConfirmationService> confirmationService, Lazy<INavigationControl> organizerAndTaskPane, IViewModelSupport viewModelSupport, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IProgramInfoProvider> programInfoProvider, Lazy<INoiseSuppressionSupport> noiseSuppressionSupport, PediatricsSettingsSide.Factory pediatricsSettingsSideFactory, Lazy<ISortingService> sortingService, Lazy<IPreferenceManager> preferenceManager)
            : base(viewModelSupport)
        {
            this.programManager = programManager;
            TrimmerManager = trimmerManager;
            ClinicalDataManager = clinicalDataManager;
            this.officeClientManager = officeClientManager;
            this.confirmationService = confirmationService;
            this.organizerAndTaskPane = organizerAndTaskPane;
            FittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.programInfoProvider = programInfoProvider;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.pediatricsSettingsSideFactory = pediatricsSettingsSideFactory;
            this.sortingService = sortingService;
            this.preferenceManager = preferenceManager;
        }

        public override void Initialize()
        {
            // Without a pediatric client the dialog closes at once, and the early return leaves
            // Sides and every row collection null.
            pediatricClient = ClinicalDataManager.Value.GetPediatricClient(FittingSupport.Value.SessionId);
            if (pediatricClient == null)
            {
                ExecuteClose();
                return;
            }

            SettingsItems = new UICollection<HierarchicalUIData>();
            DirectionalityItems = new UICollection<HierarchicalUIData>();
            FeaturesItems = new UICollection<HierarchicalUIData>();
            InformationItems = new UICollection<HierarchicalUIData>();
            Sides = new ObservableSideable<PediatricsSettingsSide>();
            // Side-specific collections exist only for available sides, so views and
            // InitializeSideData must tolerate null for a missing side.
            IEnumerable<StrictSide> availableSides = selectionSupport.Value.AvailableSides;
            if (availableSides.Contains(StrictSide.Left))
            {
                LeftSettings = new UICollection<UIDataItem>();
                LeftInformationItems = new UICollection<UIDataItem>();
            }

            if (availableSides.Contains(StrictSide.Right))
            {
                RightSettings = new UICollection<UIDataItem>();
                RightInformationItems = new UICollection<UIDataItem>();
            }

            // Each side is refreshed before its QueriedPaths are read, so the prescribed values
            // for both sides come back in a single GetPrescribedTrimmers call.
            List<string> pathsForPrescribedTrimmers = new List<string>();
            availableSides.ForEach(delegate (StrictSide side)
            {
                Sides[side] = pediatricsSettingsSideFactory(side);
                Sides[side].Refresh();
                IEnumerable<string> queriedPaths = Sides[side].QueriedPaths;
                if (queriedPaths != null)
                {
                    pathsForPrescribedTrimmers.AddRange(queriedPaths);
                }
            });

            // Every side receives the full prescribed array.
            prescribedTrimmers = TrimmerManager.Value.GetPrescribedTrimmers(FittingSupport.Value.SessionId, pathsForPrescribedTrimmers.ToArray());
            Sides.ForEach(delegate (PediatricsSettingsSide side)
            {
                side.SetPrescribedValue(prescribedTrimmers);
            });

            // One-shot: when ZENTATRA is on and the UseNewSettings preference is set, prescribed
            // values are applied immediately. The preference is then cleared, so the next opening
            // keeps the client's values.
            if (ZentatraIsEnabled && preferenceManager.Value.GetPreference<bool>(PediatricFittingModePreference.UseNewSettings))
            {
                ExecuteSetPrescribed();
                preferenceManager.Value.SetPreference(PediatricFittingModePreference.UseNewSettings, false);
            }

            // The row builders read Sides and the side objects, so they must run after the sides
            // were created above. The order of these calls sets the insertion order of the rows
            // before any sorting.
            base.Initialize();
            InitializeColumnHeaders();
            InitializeDirectionality();
            InitializeOpenSoundTransition();
            InitializeNoiseManagement();
            InitializeNoiseManagementSimple();
            InitializeNoiseManagementComplex();
            InitializePrograms();
            InitializeVolumeControl();
            InitializeEnabledForCurrentTask();
            // disableSettingsItems is known only after InitializeEnabledForCurrentTask, so
            // controls are disabled after the rows are built.
            if (disableSettingsItems)
            {
                DisableControls();
            }

            // Runs after the rows and commands exist. In ZENTATRA mode, the check updates the Close
            // label and the banner.
            CheckIfSettingsChanged();
            if (ZentatraIsEnabled && !HasPediatricInstrument)
            {
                UpdateInlineBanners();
            }
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // Help is added in both modes and aligned to the right.
            Commands.Add(new UICommand(GetCommand("OpenHelp"), null, null)
            {
                Id = "Help",
                Label = GetLocalizedString("String.Common.Command.Help.Label"),
                Alignment = ButtonAlignment.Right
            });

            if (ZentatraIsEnabled)
            {
                // Cancel is executable only while nothing differs from the prescription. Close
                // stays executable and gets its Id and label from UpdateCommands.
                CancelCommand = new UICommand(ExecuteClose, () => !hasSettingsChanged);
                CloseCommand = new UICommand(ExecuteClose, () => true)
                {
                    IsPreferred = true
                };

                // Unlike the other mode, the disable flag and the change flag are passed as two
                // separate delegates instead of one combined condition.
                SetPrescribedCommand = new UICommand(ShowSetPrescriptionConfirmationDialog, () => !disableSettingsItems, () => hasSettingsChanged)
                {
                    Id = "RevertToDefaultSettings",
                    LabelKey = "String.PediatricSettings.RevertToDefaultSettings.Label"
                };

                // Must follow the creation of CloseCommand, because UpdateCommands writes its Id
                // and LabelKey.
                UpdateCommands();
                Commands.Add(CloseCommand);
                Commands.Add(SetPrescribedCommand);
            }
            else
            {
                // Here Cancel carries no execution condition.
                CancelCommand = new UICommand(ExecuteClose);
                // Outside ZENTATRA, Set Prescribed is enabled only when the controls are enabled and
                // something differs.
                SetPrescribedCommand = new UICommand(ShowSetPrescriptionConfirmationDialog, () => !disableSettingsItems && hasSettingsChanged)
                {
                    Id = "SetPrescribedPediatricFittingModeSettings",
                    Label = GetLocalizedString("String.PediatricSettings.SetPrescribed.Label")
                };
                // The Close button is an unnamed command in this mode, so CloseCommand stays
                // unset. UpdateCommands, which writes to CloseCommand, is reached only under
                // ZENTATRA.
                Commands.Add(new UICommand(ExecuteClose, () => true)
                {
                    Id = "Close",
                    Label = GetLocalizedString("String.PediatricSettings.Close.Label")
                });
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Dereferences Sides without a null check, so it relies on Initialize having created
            // the sides.
            Sides.ForEach(delegate (PediatricsSettingsSide c)
            {
                c.SubscribeToEvents();
            });
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.MainThread);
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            // The null check covers an Initialize that returned early because no pediatric client
            // existed.
            Sides?.ForEach(delegate (PediatricsSettingsSide c)
            {
                c.UnsubscribeFromEvents();
            });
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Requery events from other fitting sessions are ignored.
            if (eventData.FittingSessionId == FittingSupport.Value.SessionId)
            {
                Sides.ForEach(delegate (PediatricsSettingsSide c)
                {
                    c.Refresh();
                });
            }
        }

        public override string Title
        {
            [NotNull]
            get
            {
                // Rebuilt on every read, so toggle, instrument and age changes show without
                // caching.
                return CreateTitle();
            }
        }

        public override string Subtitle
        {
            [NotNull]
            get
            {
                return CreateSubtitle();
            }
        }

        public override string HelpId => "Help.55_Paediatric_fitting_mode";

        // Adds one row per trimmer: the right cell at Items[0], the left cell at Items[1], and a
        // label chosen by the noise suppression variant. A trimmer hidden by
        // IsFeatureItemAvailableInCurrentInstrument adds no row at all.
        protected void InitializeFeaturesItems([NotNull] string trimmerName, [NotNull] Func<StrictSide, UIDataItem> addItem, [NotNull] UICollection<HierarchicalUIData> listOfItems)
        {
            if (!IsFeatureItemAvailableInCurrentInstrument(trimmerName))
            {
                return;
            }

            UIDataItem rightItem = InitializeSideFeaturesItem(StrictSide.Right, addItem, trimmerName);
            UIDataItem leftItem = InitializeSideFeaturesItem(StrictSide.Left, addItem, trimmerName);
            HierarchicalUIData newItem = new HierarchicalUIData
            {
                Id = trimmerName
            };
            newItem.Items.Add(rightItem);
            newItem.Items.Add(leftItem);
            newItem.LabelKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.PediatricSettings.Features", trimmerName, "Header");
            HierarchicalUIData featureItem = newItem;
            // Generation 7 or later instruments swap the Next variant header for the FromGen7
            // header.
            if (featureItem.LabelKey == "String.PediatricSettings.Features.BeamFormerAndNoiseReductionTransitionPFM.Next.Header" && selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
            {
                featureItem.LabelKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.PediatricSettings.Features", trimmerName, "FromGen7.Header");
            }

            // A plain UIDataItem placeholder yields null from the cast, and null == false is
            // false, so it keeps the row available. Since InitializeSideFeaturesItem never returns
            // an unavailable HierarchicalUIData, the row is marked unavailable only when both
            // cells are null.
            if (featureItem.Items.All((UIDataItem item) => item == null || (item as HierarchicalUIData)?.IsAvailable == false))
            {
                featureItem.IsAvailable = false;
            }

            listOfItems.Add(featureItem);
        }

        protected void InitializeSideableData()
        {
            // Sorting happens before projection, so the per-side collections follow the sorted row
            // order.
            UICollection<HierarchicalUIData> itemsToSort = (ZentatraIsEnabled ? SettingsItems : FeaturesItems);
            // In ZENTATRA mode all feature rows share SettingsItems, so that collection is the one
            // sorted. Otherwise FeaturesItems is sorted. Both use the Features context.
            itemsToSort.Reset(sortingService.Value.Sort(FeaturesItemsSortingContext, itemsToSort, (HierarchicalUIData item) => item.Id));
            // Information rows use their own sorting context.
            InformationItems.Reset(sortingService.Value.Sort(InformationItemsSortingContext, InformationItems, (HierarchicalUIData item) => item.Id));
            // Each side collection is filled from the same rows, so a row index matches across
            // right and left.
            InitializeSideData(StrictSide.Right, SettingsItems, RightSettings);
            InitializeSideData(StrictSide.Left, SettingsItems, LeftSettings);
            InitializeSideData(StrictSide.Right, InformationItems, RightInformationItems);
            InitializeSideData(StrictSide.Left, InformationItems, LeftInformationItems);
        }

        private void InitializeSideData(StrictSide side, [NotNull] UICollection<HierarchicalUIData> source, [CanBeNull] UICollection<UIDataItem> collection)
        {
            if (collection != null)
            {
                // Right maps to Items[0] and left to Items[1], the order in which the row builders
                // add cells.
                int sideIndex = ((side == StrictSide.Right) ? 0 : 1);
                collection.Reset(source.Select((HierarchicalUIData x) => x.Items[sideIndex]));
            }
        }

        // Returns null when the side is absent. It returns the side's cell when the program allows
        // the trimmer and the cell is an available HierarchicalUIData. Otherwise it returns a "not
        // available" placeholder, so a present side always shows a cell.
        [CanBeNull]
        private UIDataItem InitializeSideFeaturesItem(StrictSide side, [NotNull] Func<StrictSide, UIDataItem> addItem, [NotNull] string trimmerName)
        {
            if (!selectionSupport.Value.AvailableSides.Contains(side))
            {
                return null;
            }

            if (IsFeatureItemAvailableInCurrentProgram(trimmerName))
            {
                UIDataItem sideItem = addItem(side);
                if (sideItem as HierarchicalUIData != null && ((HierarchicalUIData)sideItem).IsAvailable)
                {
                    return sideItem;
                }
            }

            return new UIDataItem
            {
                LabelKey = "String.PediatricSettings.Features.NotAvailable.Label"
            };
        }

        // Unlike feature rows, information rows are always added, and a missing side is stored as
        // null to keep the right/left index positions.
        protected void InitializeInformationItems([NotNull] string trimmerName, [NotNull] Func<StrictSide, UIDataItem> addItem, [NotNull] UICollection<HierarchicalUIData> listOfItems)
        {
            HierarchicalUIData newItem = new HierarchicalUIData
            {
                Id = trimmerName
            };
            newItem.Items.Add(selectionSupport.Value.AvailableSides.Contains(StrictSide.Right) ? addItem(StrictSide.Right) : null);
            newItem.Items.Add(selectionSupport.Value.AvailableSides.Contains(StrictSide.Left) ? addItem(StrictSide.Left) : null);
            newItem.LabelKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.PediatricSettings.Information", trimmerName, "Header");
            HierarchicalUIData informationItem = newItem;
            // The cast assumes every non-null cell is a HierarchicalUIData, as GetProgramName and
            // GetVolumeControlName return.
            if (informationItem.Items.All((UIDataItem item) => item == null || !(item as HierarchicalUIData).IsAvailable))
            {
                informationItem.IsAvailable = false;
            }

            listOfItems.Add(informationItem);
        }

        private void InitializeColumnHeaders()
        {
            // Right comes first and left second, matching the side index used by
            // InitializeSideData.
            UICollection<UIDataItem> headers = new UICollection<UIDataItem>();
            headers.Add(new UIDataItem
            {
                LabelKey = "String.PediatricSettings.RightHiColumn.Header"
            });
            headers.Add(new UIDataItem
            {
                LabelKey = "String.PediatricSettings.LeftHiColumn.Header"
            });
            ColumnsHeadersItems = headers;
        }

        private void InitializeDirectionality()
        {
            // In ZENTATRA mode every feature row goes into SettingsItems. Otherwise directionality
            // rows and noise rows go into separate lists.
            InitializeFeaturesItems("BeamFormerPattern", GetDirectionalityName, ZentatraIsEnabled ? SettingsItems : DirectionalityItems);
        }

        private void InitializeOpenSoundTransition()
        {
            // The open sound transition row is grouped with directionality outside ZENTATRA.
            InitializeFeaturesItems("BeamFormerAndNoiseReductionTransitionPFM", GetOpenSoundTransitionName, ZentatraIsEnabled ? SettingsItems : DirectionalityItems);
        }

        private void InitializeNoiseManagement()
        {
            // Noise management rows go to FeaturesItems outside ZENTATRA.
            InitializeFeaturesItems("NoiseManagement", GetNoiseManagementName, ZentatraIsEnabled ? SettingsItems : FeaturesItems);
        }

        private void InitializeNoiseManagementSimple()
        {
            InitializeFeaturesItems("NoiseReductionAttenuationInSimplePFM", GetNoiseManagementSimpleName, ZentatraIsEnabled ? SettingsItems : FeaturesItems);
        }

        private void InitializeNoiseManagementComplex()
        {
            InitializeFeaturesItems("NoiseReductionAttenuationInComplexPFM", GetNoiseManagementComplexName, ZentatraIsEnabled ? SettingsItems : FeaturesItems);
        }

        private void InitializePrograms()
        {
            // Configuration and active slot are loaded before the Program row, because
            // GetProgramName reads both for each side.
            programsConfiguration = programManager.Value.GetCurrentConfiguration(FittingSupport.Value.SessionId);
            programSlot = programManager.Value.GetActiveProgram(FittingSupport.Value.SessionId);
            InitializeInformationItems("Program", GetProgramName, InformationItems);
        }

        private void InitializeVolumeControl()
        {
            // The volume control row is an information row.
            InitializeInformationItems("VolumeControlOnOff", GetVolumeControlName, InformationItems);
        }

        private bool IsFeatureItemAvailableInCurrentInstrument([NotNull] string trimmerName)
        {
            // Advanced noise suppression rows disappear when support-in-noise is available. Any
            // other trimmer name counts as available.
            if (noiseSuppressionSupport.Value.IsSupportInNoiseAvailable() && advancedNoiseSuppressionTrimmers.Contains(trimmerName))
            {
                return false;
            }

            return true;
        }

        private bool IsFeatureItemAvailableInCurrentProgram([NotNull] string trimmerName)
        {
            // Trimmers not listed are available whatever the microphone state is.
            if (!trimmersAffectedByMicrophoneState.Contains(trimmerName))
            {
                return true;
            }

            // Checks the current program slot of this session.
            return programInfoProvider.Value.IsMicrophoneAvailableInProgram(FittingSupport.Value.SessionId, ProgramSlot.Current, true);
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Events from other fitting sessions are ignored.
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }

            Sides.ForEach(delegate (PediatricsSettingsSide c)
            {
                c.Refresh();
            });
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            // Unlike the other handlers, no session filter is applied here, so any trimmer change
            // triggers a recompute.
            CheckIfSettingsChanged();
            // The command is refreshed only when at least one side exists.
            if (Sides.HasAny)
            {
                SetPrescribedCommand.Refresh();
            }
        }

        // Compares each prescribed trimmer with the current value at the same path. For example,
        // prescribed "On" against a writable current "Off" sets the flag and stops the loop.
        // Read-only trimmers and paths with no current trimmer are ignored, and an empty
        // prescribed array leaves the flag false.
        private void CheckIfSettingsChanged()
        {
            hasSettingsChanged = false;
            string[] paths = prescribedTrimmers.Select((Trimmer t) => t.Path).ToArray();
            Trimmer[] currentTrimmers = TrimmerManager.Value.GetTrimmers(FittingSupport.Value.SessionId, paths);
            for (int i = 0; i < prescribedTrimmers.Length; i++)
            {
                Trimmer prescribedTrimmer = prescribedTrimmers[i];
                // Matches by path rather than by position, so the order of the returned array does
                // not matter.
                Trimmer trimmer = currentTrimmers.FirstOrDefault((Trimmer t) => t.Path == prescribedTrimmer.Path);
                if (trimmer != null && !trimmer.IsReadOnly && trimmer.Value != prescribedTrimmer.Value)
                {
                    hasSettingsChanged = true;
                    break;
                }
            }

            // The Close label and the banner depend on the flag only in ZENTATRA mode.
            if (ZentatraIsEnabled)
            {
                UpdateCommands();
                UpdateInlineBanners();
            }
        }

        // Changed settings turn Close into "Keep settings"; unchanged settings show a plain "Ok".
        private void UpdateCommands()
        {
            if (hasSettingsChanged)
            {
                CloseCommand.Id = "KeepSettings";
                CloseCommand.LabelKey = "String.PediatricSettings.KeepSettings.Label";
            }
            else
            {
                CloseCommand.Id = "Ok";
                CloseCommand.LabelKey = "String.Common.Command.Ok.Label";
            }
        }

        private void UpdateInlineBanners()
        {
            // The banner appears only while the current values differ from the defaults and is
            // removed otherwise.
            if (hasSettingsChanged)
            {
                InlineBanner = new InlineBanner
                {
                    LabelKey = "String.PediatricSettings.Inline.ClientSettingsDifferentThanDefaultSettings"
                };
            }
            else
            {
                InlineBanner = null;
            }
        }

        private void ExecuteClose()
        {
            // The result is set before the navigation command runs. The null-conditional call
            // skips navigation when no "To_PreviousState" command is found.
            DialogResult = true;
            ((ICommand)GetCommand("To_PreviousState"))?.Execute(null);
        }

        private void ShowSetPrescriptionConfirmationDialog()
        {
            // ZENTATRA uses the builder dialog with "use default" and "keep current" buttons. The
            // other mode uses the keyed Ok/Cancel confirmation. In both, only the accept path
            // calls ExecuteSetPrescribed, and the other choice does nothing.
            if (ZentatraIsEnabled)
            {
                confirmationService.Value.Builder().WithCommands(new List<IUICommand>
                {
                    new UICommand(ExecuteSetPrescribed, () => true)
                    {
                        Id = "Yes",
                        IsPreferred = true,
                        LabelKey = "String.PediatricSettings.RevertToDefaultSettings.ConfirmationWindow.UseDefaultSettings.Label"
                    },
                    new UICommand(delegate
                    {
                    }, () => true)
                    {
                        Id = "No",
                        LabelKey = "String.PediatricSettings.RevertToDefaultSettings.ConfirmationWindow.KeepCurrentSettings.Label"
                    }
                }).WithTitleAndContent(() => GetLocalizedString("String.PediatricSettings.RevertToDefaultSettings.ConfirmationWindow.Header"), () => GetLocalizedString("String.PediatricSettings.RevertToDefaultSettings.ConfirmationWindow.Content"))
                    .ShowModal();
            }
            else
            {
                confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                {
                    {
                        "Ok",
                        ExecuteSetPrescribed
                    },
                    {
                        "Cancel",
                        delegate
                        {
                        }
                    }
                }, () => GetLocalizedString("String.PediatricSettings.SetPrescribed.ConfirmationWindow.Header"), () => GetLocalizedString("String.PediatricSettings.SetPrescribed.ConfirmationWindow.Content"), Severity.Informational, true);
            }
        }

        private void ExecuteSetPrescribed()
        {
            // Splits the prescribed trimmers by whether their path contains "Side=". Side-specific
            // ones go to every side. The others are applied through the first side only, not once
            // per side.
            Dictionary<bool, Trimmer[]> dictionary = (from trimmer in prescribedTrimmers
                                                      group trimmer by trimmer.Path.Contains("Side=")).ToDictionary((IGrouping<bool, Trimmer> g) => g.Key, (IGrouping<bool, Trimmer> g) => g.ToArray());
            if (dictionary.ContainsKey(key: true))
            {
                Sides.ForEach(delegate (PediatricsSettingsSide side)
                {
                    side.ResetToPrescribedValues(dictionary[key: true]);
                });
            }

            if (dictionary.ContainsKey(key: false))
            {
                Sides.First().ResetToPrescribedValues(dictionary[key: false]);
            }
        }

        // These lookups return row objects prebuilt by the side, so a side's Refresh is reflected
        // in the rows.
        private HierarchicalUIData GetDirectionalityName(StrictSide side)
        {
            return Sides[side].DirectionalityOpenSoundNavigator;
        }

        private HierarchicalUIData GetNoiseManagementName(StrictSide side)
        {
            return Sides[side].NoiseManagement;
        }

        private HierarchicalUIData GetNoiseManagementSimpleName(StrictSide side)
        {
            return Sides[side].NoiseManagementSimple;
        }

        private HierarchicalUIData GetNoiseManagementComplexName(StrictSide side)
        {
            return Sides[side].NoiseManagementComplex;
        }

        private HierarchicalUIData GetOpenSoundTransitionName(StrictSide side)
        {
            return Sides[side].OpenSoundTransition;
        }

        private HierarchicalUIData GetVolumeControlName(StrictSide side)
        {
            // The path is built without a program slot, and QueryTrimmerPaths expands it into the
            // concrete paths for this session.
            string path = TrimmerPath.Create(SystemPart.MasterHearingInstrument, side, default(ProgramSlot?), "LocalControl", "VolumeControlOnOff");
            string[] paths = TrimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, path);
            // Shows "On" if any matching trimmer holds "Enable". For example, values "Disable" and
            // "Enable" give the On label.
            return new HierarchicalUIData
            {
                Id = "VolumeControl",
                LabelKey = "String.PediatricSettings.Features.VolumeControl." + (TrimmerManager.Value.GetTrimmers(FittingSupport.Value.SessionId, paths).Any((Trimmer t) => t.Value == "Enable") ? "On" : "Off") + ".Label"
            };
        }

        private HierarchicalUIData GetProgramName(StrictSide side)
        {
            // Takes the slot configuration of the active program on this side.
            SlotConfiguration slotConfiguration = programsConfiguration.Value(side).Programs[programSlot.ToProgramIndex()];
            HierarchicalUIData programItem = new HierarchicalUIData
            {
                Id = "Program"
            };
            // The label is resolved through a delegate, so the program display string is produced
            // when the label is requested.
            programItem.SetResourceLabelDelegate(() => programInfoProvider.Value.GetProgramDisplayString(slotConfiguration.ProgramValue, slotConfiguration.RationaleValue));
            return programItem;
        }

        private string CreateTitle()
        {
            string localizedString = GetLocalizedString("String.PediatricSettings.Window.Title");
            // In ZENTATRA mode the title is the plain window title.
            if (ZentatraIsEnabled)
            {
                // In ZENTATRA mode the age details move to the subtitle.
                return localizedString;
            }

            if (HasPediatricInstrument)
            {
                string arg = GetLocalizedString("String.PediatricSettings.Window.Title.Format(PediatricInstrument)");
                return string.Format(CultureInfo.CurrentCulture, arg, localizedString);
            }

            // Format arguments are title, lower age, upper age and patient age, in that order.
            string format = GetLocalizedString("String.PediatricSettings.Window.Title.Format(Title.Low.High.Age)");
            string localizedString2 = AgeInMonthsToTextWithClassifier(PatientAgeInMonths());
            string localizedString3 = AgeInMonthsToText(pediatricClient.LowerAgeBoundaryInMonths);
            // One month is added to the upper boundary before conversion. For example, an upper
            // boundary of 59 months becomes 60, which displays as "5".
            string localizedString4 = AgeInMonthsToText(pediatricClient.UpperAgeBoundaryInMonths + 1);
            return string.Format(CultureInfo.CurrentCulture, format, localizedString, localizedString3, localizedString4, localizedString2);
        }

        private string CreateSubtitle()
        {
            // Without ZENTATRA, the age range is part of the title and there is no subtitle.
            if (!ZentatraIsEnabled)
            {
                return string.Empty;
            }

            if (HasPediatricInstrument)
            {
                return GetLocalizedString("String.PediatricSettings.Window.Subtitle");
            }

            // Arguments are lower age, upper age and patient age; the window title is not included
            // here.
            string format = GetLocalizedString("String.PediatricSettings.Window.Subtitle.Format(Low.High.Age)");
            string localizedString = AgeInMonthsToTextWithClassifier(PatientAgeInMonths());
            string localizedString2 = AgeInMonthsToText(pediatricClient.LowerAgeBoundaryInMonths);
            string localizedString3 = AgeInMonthsToText(pediatricClient.UpperAgeBoundaryInMonths + 1);
            return string.Format(CultureInfo.CurrentCulture, format, localizedString2, localizedString3, localizedString);
        }

        // Counts whole months, minus one when the day of the month has not yet been reached. For
        // example, birth on day 20 of month 3 and today being day 10 of month 5 two years later
        // give 24 + 2 - 1 = 25.
        private int PatientAgeInMonths()
        {
            DateTime birthDate = officeClientManager.Value.LoadClientSummary(FittingSupport.Value.ClientId).BirthDate;
            DateTime today = DateTime.Today;
            int monthDifference = today.Month - birthDate.Month;
            int yearDifference = today.Year - birthDate.Year;
            if (today.Day < birthDate.Day)
            {
                monthDifference--;
            }

            return yearDifference * 12 + monthDifference;
        }

        // Values outside 0..216 give an empty string. Below 6 gives the minimum text, 6 to 11
        // gives 0.5 in the current culture, and 204 or more gives the maximum text. Anything else
        // gives whole years, so 30 shows "2".
        private string AgeInMonthsToText(int months)
        {
            if (months < 0 || months > 216)
            {
                return string.Empty;
            }

            if (months < 6)
            {
                return GetLocalizedString("String.PediatricSettings.Age.Minimum");
            }

            if (months < 12)
            {
                return 0.5.ToString(CultureInfo.CurrentCulture);
            }

            if (months >= 204)
            {
                return GetLocalizedString("String.PediatricSettings.Age.Maximum");
            }

            return (months / 12).ToString(CultureInfo.CurrentCulture);
        }

        // Splits months into a year key and a remaining-month key. For example, 25 looks up Age.2
        // and Age.Month.1 and joins them as "{0}, {1}".
        private string AgeInMonthsToTextWithClassifier(int months)
        {
            if (months < 0 || months > 216)
            {
                return string.Empty;
            }

            string localizedString = GetLocalizedString("String.PediatricSettings.Age." + (months / 12));
            string localizedString2 = GetLocalizedString("String.PediatricSettings.Age.Month." + months % 12);
            return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", localizedString, localizedString2);
        }

        private void DisableControls()
        {
            // Each side disables its own controls.
            Sides.ForEach(delegate (PediatricsSettingsSide side)
            {
                side.DisableControls();
            });
        }

        private void InitializeEnabledForCurrentTask()
        {
            // Outside fine tuning the settings are always disabled, whatever the task is.
            if (!FittingSupport.Value.IsInFineTuning)
            {
                disableSettingsItems = true;
                return;
            }

            string currentTask = organizerAndTaskPane.Value.Task;
            // A blacklisted current task, such as in-situ audiometry, also disables the settings.
            if (toolsBlacklist.Any((string x) => x == currentTask))
            {
                disableSettingsItems = true;
            }
        }
    }
}
