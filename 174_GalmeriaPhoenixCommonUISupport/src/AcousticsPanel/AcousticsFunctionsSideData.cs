/*
 * Builds the acoustics UI data for one side of a fitting. Setup reads the side's selected
 * instrument and connection info into fields, then builds one group per acoustic type with one
 * command per option. It merges those groups into the bound AcousticsFunctions collection, marks
 * prescribed options and fills the SmartSpeaker properties. The private helpers index
 * selectedInstruments and read connectionInfo, so they work only after Setup has assigned both
 * fields. When the side has no instrument, Setup only sets the CROS transmitter flag; Reset only
 * changes the two flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using InstrumentConnectionStatus = Galmeria.Phoenix.BusinessLogic.InstrumentConnectionStatus; // 202's
using static Galmeria.Phoenix.BusinessLogic.WireLengthExtensions; // WireLength.ToFriendlyString (200)
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    /// <summary>
    /// Class used to hold side based UI representation of acoustics related content
    /// </summary>
    [Export(typeof(IAcousticsFunctionsSideData), IsSingleton = false)]
    public class AcousticsFunctionsSideData : NotifyPropertyChanged, IAcousticsFunctionsSideData, ILoggable
    {
        /// <summary>
        /// The export is marked non-singleton, so instances obtained through this factory are not
        /// shared with each other.
        /// </summary>
        [ImportingFactory]
        public delegate IAcousticsFunctionsSideData Factory();

        /// <summary>
        /// Sorting context passed to the sorting service when the options are ordered by the string
        /// form of their acoustic type.
        /// </summary>
        private const string AcousticsTypeSortingContext = "AcousticsType";
        /// <summary>
        /// Prefix for each group Id, giving for example "AcousticsGroup.SpeechCue". The Id is also
        /// the sorting context for the group's items and the key that UpdateAcoustics matches
        /// groups by.
        /// </summary>
        private const string IdPrefix = "AcousticsGroup.";

        private readonly Lazy<ISortingService> sortingService;

        private readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<ICROSSupport> crosSupport;
        /// <summary>
        /// Assigned in Setup and indexed by side in CanChangeAcousticsFunction,
        /// IsInstrumentSelectable and UpdateSmartSpeakerModuleData.
        /// </summary>
        private ObservableSideable<InstrumentKey> selectedInstruments;
        /// <summary>
        /// Assigned in Setup from the current session and read only by CanChangeAcousticsFunction.
        /// </summary>
        private Sideable<ConnectInfo> connectionInfo;

        /// <summary>
        /// Only options of these types become groups. Setup filters out every other acoustic type
        /// before building the groups.
        /// </summary>
        private readonly AcousticType[] acousticsPossibleToChange = { AcousticType.L1Cut, AcousticType.NormalFull, AcousticType.SpeechCue, AcousticType.CrestFactor, AcousticType.MaxPowerOutput, AcousticType.AgcIO, AcousticType.HighCompressionLimitIO, AcousticType.GainDifferencing };

        /// <summary>
        /// Optional import, so it may be null, in which case the Logging property returns null.
        /// </summary>
        private readonly Lazy<ILogging<AcousticsFunctionsSideData>> logging;

        [ImportingConstructor]
        public AcousticsFunctionsSideData(
            Lazy<ISortingService> sortingService,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IConnectManager> connectManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<ICROSSupport> crosSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<AcousticsFunctionsSideData>> logging = null)
        {
            this.sortingService = sortingService;
            this.instrumentSelectionSupport = instrumentSelectionSupport;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.connectManager = connectManager;
            this.eventAggregator = eventAggregator;
            this.crosSupport = crosSupport;
            this.logging = logging;
            // Created once here. Later updates reset its contents instead of replacing it, so
            // anything bound to this collection keeps the same instance.
            AcousticsFunctions = new UICollection<HierarchicalUIData>();
        }

        /// <summary>
        /// Logging
        /// </summary>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Is there any instrument on the side
        /// </summary>
        public bool HasInstrument
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Does the side have any CROS Transmitter
        /// </summary>
        public bool HasCrosTransmitter
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Acoustics functions available on the side
        /// </summary>
        public UICollection<HierarchicalUIData> AcousticsFunctions { get; }

        /// <summary>
        /// Represents Fitting level of SmartSpeaker module.
        /// </summary>
        public HierarchicalUIData SmartSpeakerFittingLevel
        {
            get => GetBackingValue<HierarchicalUIData>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Represents Wire length of SmartSpeaker module for a specific side.
        /// </summary>
        public HierarchicalUIData SmartSpeakerWireLength
        {
            get => GetBackingValue<HierarchicalUIData>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// HIPC conflicts detected for instruments selected on the side
        /// </summary>
        public HierarchicalUIData Conflicts
        {
            get => GetBackingValue<HierarchicalUIData>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Versioned instrument view used to colour the instrument, available in the side
        /// </summary>
        public string InstrumentViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Versioned graph view used to colour the graph data from HI, available in the side
        /// </summary>
        public string GraphViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Versioned graph view used to colour the fitting ranges graph data from HI, available in the side
        /// </summary>
        public string FittingRangesGraphViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Versioned view used to colour the battery indicator in the tile when black instrument is selected
        /// </summary>
        public string BatteryIndicatorViewName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Determines whether we are in transfer settings target mode - used for transferring parameters from a donor task/fit
        /// </summary>
        public bool IsInTransferSettingsTargetControl { get; set; }

        /// <summary>
        /// Initializes Acousitcs for given side
        /// </summary>
        /// <param name="action"></param>
        /// <param name="acousticsSetup"></param>
        /// <param name="side"></param>
        public void Setup(Action<AcousticOption> action, AcousticsSetup acousticsSetup, StrictSide side)
        {
            // Set before branching so the UI reflects whether the side has an instrument even if
            // Setup returns early below.
            HasInstrument = selectionSupport.Value.HasInstrument(side);

            if (HasInstrument)
            {
                if (acousticsSetup == null)
                {
                    // Returns without touching AcousticsFunctions or the SmartSpeaker properties,
                    // so they keep the values from any earlier Setup.
                    Logging.Error($"{nameof(AcousticsSetup)} cannot be null when HI on {side} side is selected. Make sure selection is correct.");
                    return;
                }

                // Keyed by acoustic type so that all options of one type share a single group. The
                // group is created when the first option of that type is seen.
                var acousticsFunctionItems = new Dictionary<AcousticType, HierarchicalUIData>();

                selectedInstruments = selectionSupport.Value.Instruments;
                // Must be assigned before the loop, because CanChangeAcousticsFunction reads it
                // while each group is created.
                connectionInfo = connectManager.Value.GetConnectInfo(fittingSupport.Value.SessionId);
                // Transfer settings is an edge case of AcousticFunctionSideData, where the screen is loaded with acousticsSetup for the donor task and instrument,
                // but instrument selection data is the one we are transferring to (ie. original)
                // We handle that here by using data we transfer - that is selected instrument, donor possible acoustic options, 
                // and then overriding display only acoustics with donor acoustics
                // in UpdatePrescribedMarkers method
                var availableAcousticOptions = acousticsSetup.AcousticOptions.Where(c => acousticsPossibleToChange.Contains(c.AcousticType));

                // Options are processed in the order the sorting service gives for the
                // AcousticsType context, so groups are created in that order.
                foreach (var acousticOption in sortingService.Value.Sort(AcousticsTypeSortingContext, availableAcousticOptions, c => c.AcousticType.ToString()))
                {
                    if (!acousticsFunctionItems.TryGetValue(acousticOption.AcousticType, out var acousticFunction))
                    {
                        // Invariant culture keeps the key independent of the UI culture, for
                        // example "String.Acoustics.AcousticsType.SpeechCue.Label".
                        var functionLabel = string.Format(System.Globalization.CultureInfo.InvariantCulture, "String.Acoustics.AcousticsType.{0}.Label", acousticOption.AcousticType);
                        acousticFunction = new HierarchicalUIData(eventAggregator)
                        {
                            Id = IdPrefix + acousticOption.AcousticType,
                            LabelKey = functionLabel,
                            IsEnabled = CanChangeAcousticsFunction(acousticOption, side)
                        };
                        acousticsFunctionItems.Add(acousticOption.AcousticType, acousticFunction);
                    }
                    // Each option becomes a command for the side's instrument. Its availability
                    // depends on whether the option is in PossibleAcousticOptions.
                    var optionCommand = CreateAcousticOptionCommand(action, acousticOption, acousticsSetup.PossibleAcousticOptions, selectedInstruments[side]);
                    acousticFunction.Items.Add(optionCommand);

                    // An option in the current acoustics becomes the group's selection. If several
                    // options of one type are current, the last one processed stays selected.
                    if (acousticsSetup.Acoustics.Acoustics.Contains(acousticOption))
                    {
                        if (Logging.Log().IsDebugEnabled)
                        {
                            Logging.Log().Debug($"Selected {side} acoustics option: {optionCommand.Id}={optionCommand.Label}");
                        }

                        acousticFunction.SelectedItem = optionCommand;
                    }
                    
                    // After each option is added, every group built so far has its items
                    // re-sorted, using the group Id as sorting context and item Id and Label as
                    // keys.
                    foreach (var acou in acousticsFunctionItems.Values)
                    {
                        var sorted = sortingService.Value.Sort(acou.Id, acou.Items, x => x.Id, x => x.Label);
                        acou.Items.Reset(sorted);
                    }
                    
                } 
                
                // Disables the GainDifferencing group in two cases. The first is a custom
                // instrument whose family and style are not selectable. The second is
                // transfer-target mode on an instrument with SmartSpeaker module data.
                if ((InstrumentFeatures.IsCustom(selectedInstruments[side].InstrumentId) && !IsInstrumentSelectable(side)) || (IsInTransferSettingsTargetControl && InstrumentFeatures.HasSmartSpeakerModuleWithData(selectedInstruments[side])))
                {
                    // in the custom case - disable this acoustic function
                    // NOTE: If the custom config is target and not parent - disable the whole acousticsFunctionItems as user won't be able to select any option for this function, as there are no options to select from
                    var acousticFunction = acousticsFunctionItems.FirstOrDefault(x => x.Key == AcousticType.GainDifferencing).Value;
                    // Null when no GainDifferencing option was available, because then no such
                    // group was created.
                    if (acousticFunction != null)
                    {
                        acousticFunction.IsEnabled = false;
                    }
                }

                // A side with a hearing instrument is shown without a CROS transmitter.
                HasCrosTransmitter = false;

                // Merges the freshly built groups into the bound collection, either reusing the
                // existing group objects or replacing them.
                UpdateAcoustics(acousticsFunctionItems);

                // Must follow UpdateAcoustics, because markers are applied to the items in
                // AcousticsFunctions, not to the freshly built groups.
                UpdatePrescribedMarkers(acousticsSetup.PrescribedAcoustics.Acoustics);

                UpdateSmartSpeakerModuleData(side);
            }
            else
            {
                // Without an instrument, only the CROS flag is refreshed. AcousticsFunctions and
                // the SmartSpeaker properties keep their earlier values.
                HasCrosTransmitter = crosSupport.Value.IsCrosSelected(side, fittingSupport.Value.SessionId);
            }
        }

        /// <summary>
        /// Resets acoutics side data when no HI is selected on the side
        /// </summary>
        /// <param name="hasInstrument"></param>
        /// <param name="hasCrosTransmitter"></param>
        public void Reset(bool hasInstrument = false, bool hasCrosTransmitter = false)
        {
            // Only the two flags change; the groups and SmartSpeaker data are left as they are.
            HasInstrument = hasInstrument;
            HasCrosTransmitter = hasCrosTransmitter;
        }

        /// <summary>
        /// Finds the family that has a subfamily whose name equals the instrument's product model.
        /// It returns true only if that family's overview for the session lists the instrument's
        /// style, and false when no family matches.
        /// </summary>
        private bool IsInstrumentSelectable(StrictSide side)
        {
            var family = instrumentSelectionSupport.Value.GetFamilies()
                .FirstOrDefault(f => f.SubFamilies.Any(x => x.Name == selectedInstruments[side].InstrumentId.ProductModel()));

            if (family == null)
            {
                return false;
            }

            var familyKey = new FamilyKey { Name = family.Name };
            var familyOverview = instrumentSelectionSupport.Value.GetFamilyOverview(fittingSupport.Value.SessionId, familyKey);

            return familyOverview.Styles.Any(style => style == selectedInstruments[side].InstrumentId.Style());
        }

        private void UpdateAcoustics(Dictionary<AcousticType, HierarchicalUIData> acousticsFunctions)
        {
            // Snapshot of the groups currently shown, keyed by group Id, for comparison with the
            // new ones.
            var currentAcousticsFunctions = AcousticsFunctions.ToDictionary(f => f.Id);
            // Groups with a single option are dropped, since there is nothing to choose. For
            // example, a type with only one option never appears in the panel.
            var newAcousticsFunctions = acousticsFunctions
                .Values
                .Where(f => f.Items.Count > 1)
                .ToDictionary(f => f.Id);

            // Together these two differences catch any change in the set of group Ids, in either
            // direction.
            var removedAcousticFunctionsIds = newAcousticsFunctions.Keys.Except(currentAcousticsFunctions.Keys);
            var addedAcousticFunctionsIds = currentAcousticsFunctions.Keys.Except(newAcousticsFunctions.Keys);
            if (removedAcousticFunctionsIds.Any() || addedAcousticFunctionsIds.Any())
            {
                // Any difference in the group set replaces the whole collection with the new
                // groups.
                AcousticsFunctions.Reset(newAcousticsFunctions.Values);
            }
            else
            {
                // The set of groups is unchanged, so the existing group objects are updated in
                // place rather than replaced.
                foreach (var acousticFunctionId in currentAcousticsFunctions.Keys.Intersect(newAcousticsFunctions.Keys))
                {
                    var currentAcousticFunction = currentAcousticsFunctions[acousticFunctionId];
                    var newAcousticFunction = newAcousticsFunctions[acousticFunctionId];
                    currentAcousticFunction.IsEnabled = newAcousticFunction.IsEnabled;
                    // Items are replaced only if their count differs or their Ids differ in order.
                    // Otherwise the existing item objects are kept.
                    if ((currentAcousticFunction.Items.Count != newAcousticFunction.Items.Count) ||
                        (!currentAcousticFunction.Items
                            .Select(item => item.Id)
                            .SequenceEqual(newAcousticFunction.Items.Select(item => item.Id))))
                    {
                        currentAcousticFunction.Items.Reset(newAcousticFunction.Items);
                    }
                    else
                    {
                        // Same Ids in the same order: only items whose Available state changed are
                        // swapped for the new command.
                        for (int itemIndex = 0; itemIndex < currentAcousticFunction.Items.Count; ++itemIndex)
                        {
                            var currentItem = currentAcousticFunction.Items[itemIndex] as UICommand;
                            if (currentItem != null)
                            {
                                var newItem = newAcousticFunction.Items[itemIndex] as UICommand;
                                if (newItem != null &&
                                    (currentItem.Available != newItem.Available))
                                {
                                    currentAcousticFunction.Items[itemIndex] = newAcousticFunction.Items[itemIndex];
                                }
                            }
                        }
                    }
                    // Requires the new group to have a selected item whose Id occurs exactly once
                    // among the current items. Single throws otherwise.
                    currentAcousticFunction.SelectedItem = currentAcousticFunction.Items.Single(item => item.Id == newAcousticFunction.SelectedItem.Id);
                }
            }
        }

        private void UpdateSmartSpeakerModuleData(StrictSide side)
        {
            // Read here but used only when the instrument has a SmartSpeaker module with data.
            var smartSpeakerModuleData = selectedInstruments[side].SmartSpeakerModuleData;
            var hasSmartSpeakerModule = InstrumentFeatures.HasSmartSpeakerModuleWithData(selectedInstruments[side]);
            // Both properties become null when there is no module with data. Otherwise the Id and
            // label key are formed from the fitting level, giving "HIPC.FittingLevel." followed by
            // the level.
            SmartSpeakerFittingLevel = hasSmartSpeakerModule
                ? new HierarchicalUIData()
                {
                    Id = $"HIPC.FittingLevel.{smartSpeakerModuleData.FittingLevel}",
                    LabelKey = $"String.HIPC.FittingLevel.{smartSpeakerModuleData.FittingLevel}",
                    DescriptionKey = "String.Acoustics.FittingLevel.Tooltip"
                }
                : null;
            // The wire length label is set as display text from ToFriendlyString, not as a
            // localisation key.
            SmartSpeakerWireLength = hasSmartSpeakerModule
                ? new HierarchicalUIData()
                {
                    Label = smartSpeakerModuleData.WireLength.ToFriendlyString(),
                    DescriptionKey = "String.Acoustics.WireLength.Tooltip"
                }
                : null;
        }

        /// <summary>
        /// In instances where we transfer settings, the user shouldn't be able to change acoustics option for a speaker that isn't connected.
        /// </summary>
        private bool CanChangeAcousticsFunction(AcousticOption option, StrictSide side)
        {
            // Returns false only when all four hold: the side has connection info, its status is
            // ConnectionMissing or DeviceNotPowered, the option is GainDifferencing, and the
            // instrument has no removable speaker.
            if (connectionInfo.Value(side) != null
                && new[] { InstrumentConnectionStatus.ConnectionMissing, InstrumentConnectionStatus.DeviceNotPowered }.Contains(connectionInfo.Value(side).ConnectionStatus)
                && option.AcousticType == AcousticType.GainDifferencing
                && !InstrumentFeatures.HasRemovableSpeaker(selectedInstruments[side]))
            {
                return false;
            }
            return true;
        }

        private UICommand CreateAcousticOptionCommand(Action<AcousticOption> action, AcousticOption option, AcousticOption[] possibleAcousticOptions, InstrumentKey instrument)
        {
            // The label key depends on both the instrument and the option value, so the same
            // option can read differently per instrument.
            var versionedOptionKey = AcousticStringProvider.GetVersionedAcousticOptionKey(instrument, option.Value);
            
            // Executing the command passes the option to the caller's action. The option Value
            // becomes the command Id, which selection matching and prescribed markers compare
            // against.
            var commandLocal = new UICommand(() => action(option), null, () => possibleAcousticOptions.Contains(option), eventAggregator)
            {
                Id = option.Value,
                LabelKey = $"String.{versionedOptionKey}"
            };

            return commandLocal;
        }

        /// <summary>
        /// Mark acoustics with marker if prescribed to HI
        /// </summary>
        public void UpdatePrescribedMarkers(AcousticOption[] prescribedAcoustics)
        {
            // Walks the bound collection, so only groups that survived UpdateAcoustics, those with
            // more than one option, receive markers.
            foreach (var acousticsFunction in AcousticsFunctions)
            {
                foreach (var item in acousticsFunction.Items.OfType<UICommand>())
                {
                    // An item counts as prescribed when some prescribed option's Value equals the
                    // item Id.
                    if (prescribedAcoustics.Any(option => option.Value == item.Id))
                    {
                        item.IsPreferred = true;
                        item.MarkerKey = "HearingAid.Target";
                    }
                    else
                    {
                        // Cleared explicitly so that markers from an earlier call do not remain on
                        // options that are no longer prescribed.
                        item.IsPreferred = false;
                        item.MarkerKey = null;
                    }
                }
            }
        }
    }
}
