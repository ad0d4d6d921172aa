/*
 * Builds the data behind a tinnitus guide report: client name, active tinnitus programs per side,
 * a maximum wearing-time grid, tinnitus volume-control details and a mute flag. Initialize drives
 * everything in a fixed order: it creates the two local-control overviews keyed by behavior,
 * fetches one shared trimmer set from the trimmer paths in Queries, hands those trimmers to every
 * overview, then fills the public properties from the overviews, the tinnitus support service and
 * the trimmers. Side-specific results go into sideable containers, and sides without a selected
 * instrument are skipped. The properties hold their defaults until Initialize has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;
using Galmeria.Phoenix.GenieViews.Reports;
using Galmeria.Phoenix.GenieViews.UserInstructionReport;

namespace Galmeria.Phoenix.GenieViews.TinnitusGuideReport
{
    [Export(typeof(TinnitusGuideReportViewModel), IsSingleton = false)]
    public partial class TinnitusGuideReportViewModel : ReportViewModelBase, ITinnitusGuideReportViewModel
    {
        private readonly Lazy<IOfficeClientManager> clientManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly TinnitusVolumeControlReportOverview.Factory tinnitusVolumeControlReportOverviewFactory;
        private readonly ProgramSwitchReportOverview.Factory programSwitchReportOverviewFactory;
        /// <summary>
        /// Null until Initialize builds it; InitializeProgramInformation and
        /// InitializeTinnitusVolumeControl index it directly, so they must only run after it is
        /// set.
        /// </summary>
        private IReadOnlyDictionary<LocalControlBehavior, LocalControlsOverview> overviews;

        /// <summary>
        /// Serves both as the no-limit threshold in HoursToString and as the fallback hours when a
        /// side or its wearing-time data is missing, so missing data prints as "no limit".
        /// </summary>
        private const int MaxWearingTimePerDay = 24;

        /// <summary>
        /// A new array is built on every access; each entry is a path pattern that
        /// QueryTrimmerPaths may expand into several concrete paths. The set must cover every
        /// trimmer read later: the overviews' own trimmers, the MuteOnOff and
        /// TinnitusVolumeControlOnOff lookups, and the tinnitus limit and preferred-volume trimmers
        /// under both the EndUserSettings and IndicatorGeneral units that AddItem accepts.
        /// </summary>
        private static string[] Queries =>
            new[]
            {
                TrimmerPath.CreateBinaural(SystemPart.A, "Binaural", "BinauralProgramChangeOnOff"),
                TrimmerPath.CreateBinaural(SystemPart.A, "Binaural", "BinauralVolumeControlOnOff"),
                TrimmerPath.CreateBinaural(SystemPart.A, "Binaural", "BinauralMuteOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "LocalControl", "ControlDirectionOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "LocalControl", "TinnitusControlDirectionOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "LocalControl", "ProgramChangeOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "LocalControl", "VolumeControlOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "LocalControl", "MuteOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "IndicatorGeneral", "PreferredVolumeControlOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "IndicatorGeneral", "VolumeControlLimitOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "IndicatorGeneral", "TinnitusPreferredVolumeControlOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "EndUserSettings", "TinnitusPreferredVolumeControlOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "IndicatorGeneral", "TinnitusVolumeControlLimitOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "EndUserSettings", "TinnitusVolumeControlLimitOnOff"),
                TrimmerPath.CreateBinaural(SystemPart.A, "Binaural", "BinauralTinnitusVolumeControlOnOff"),
                TrimmerPath.Create(SystemPart.B, null, "LocalControl", "TinnitusVolumeControlOnOff")
            };

        /// <summary>
        /// Only stores dependencies. The Lazy wrappers defer resolving each service until its first
        /// .Value read inside Initialize, and the remaining services go to the base class.
        /// </summary>
        [ImportingConstructor]
        public TinnitusGuideReportViewModel(IViewModelSupport viewModelSupport,
                                            Lazy<IOfficeClientManager> clientManager,
                                            Lazy<ISelectionSupport> selectionSupport,
                                            Lazy<IFittingSupport> fittingSupport,
                                            Lazy<ITemporarySessionManager> temporarySessionManager,
                                            Lazy<ITrimmerManager> trimmerManager,
                                            Lazy<IAcousticsManager> acousticsManager,
                                            Lazy<IProgramManager> programManager,
                                            Lazy<ITinnitusSupport> tinnitusSupport,
                                            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
                                            Lazy<ISortingService> sortingService,
                                            Lazy<IPhoenixStringResolver> stringResolver,
                                            Lazy<IProgramInfoProvider> programInfoProvider,
                                            Lazy<ILocalControlsSupport> localControlsSupport,
                                            TinnitusVolumeControlReportOverview.Factory tinnitusVolumeControlReportOverviewFactory,
                                            ProgramSwitchReportOverview.Factory programSwitchReportOverviewFactory)
            : base(viewModelSupport, trimmerManager, frequencyLoweringTrimmerHelper, temporarySessionManager, acousticsManager, sortingService, localControlsSupport)
        {
            this.clientManager = clientManager;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.programManager = programManager;
            this.tinnitusSupport = tinnitusSupport;
            this.stringResolver = stringResolver;
            this.programInfoProvider = programInfoProvider;
            this.tinnitusVolumeControlReportOverviewFactory = tinnitusVolumeControlReportOverviewFactory;
            this.programSwitchReportOverviewFactory = programSwitchReportOverviewFactory;
        }

        /// <summary>
        /// One entry per side that has an instrument; Initialize sets this together with
        /// ProgramsBinauralNotice, which stays null unless program-switch binaural coordination is
        /// on.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> Programs { get; private set; }
        public UIDataItem ProgramsBinauralNotice { get; private set; }

        public HierarchicalUIData MaxWearingTimeGridHeaders { get; private set; }
        public UICollection<HierarchicalUIData> MaxWearingTimeGridItems { get; private set; }

        /// <summary>
        /// Null when neither side has the tinnitus volume control trimmer enabled;
        /// IsVolumeControlBinaural is then false.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> TinnitusVolumeControl { get; private set; }
        public bool IsVolumeControlBinaural { get; private set; }

        public bool IsMuteEnabled { get; private set; }

        public UICollection<UIDataItem> ReportSubHeaderData { get; private set; }

        /// <summary>
        /// The steps run in a required order: base initialization first, then the overviews, then
        /// the trimmers, then overview initialization, and only then the helpers that read overview
        /// state.
        /// </summary>
        public override void Initialize(object state, string locale)
        {
            base.Initialize(state, locale);

            // ToDictionary keys the overviews by Behavior, so two factories reporting the same
            // behavior would throw. Later lookups expect exactly the VolumeControl and
            // ProgramSwitch keys.
            overviews = new LocalControlsOverview[] // the overviews' common base (no element type is the best type)
            {
                tinnitusVolumeControlReportOverviewFactory.Invoke(),
                programSwitchReportOverviewFactory.Invoke()
            }.ToDictionary(overview => overview.Behavior);

            InitializeClientInformation(locale);

            // Each query pattern yields zero or more concrete paths, which are flattened into one
            // array so that all trimmers come back from a single GetTrimmers call and are shared
            // by every later step.
            var trimmerPaths = Queries.Select(q => TrimmerManager.Value.QueryTrimmerPaths(FittingSessionId, q)).SelectMany(c => c).ToArray();
            var trimmers = TrimmerManager.Value.GetTrimmers(FittingSessionId, trimmerPaths);

            // Every overview receives the same trimmer array. This must happen before
            // IsBinauralCoordinationEnabled, IsEnabled or the per-side items are read below.
            overviews.ForEach(overview => overview.Value.Initialize(trimmers, locale));

            (Programs, ProgramsBinauralNotice) = InitializeProgramInformation(locale);
            (MaxWearingTimeGridHeaders, MaxWearingTimeGridItems) = InitializeMaxWearingTimeGrid(locale);
            // A property cannot be passed as an out argument, so the flag goes through a local
            // first.
            TinnitusVolumeControl = InitializeTinnitusVolumeControl(trimmers, locale, out var isVolumeControlBinaural);
            IsVolumeControlBinaural = isVolumeControlBinaural;
            IsMuteEnabled = InitializeIsMuteEnabled(trimmers);
        }

        /// <summary>
        /// Combines the program slot's display name with the localized sound name. For example, a
        /// sound name "X" resolves the key "String.TinnitusGuideReport.NoiseType.X", and the format
        /// string receives the program label as argument 0 and the sound label as argument 1.
        /// </summary>
        private string ProgramWithSoundNameLabel(int programIndex, string soundName, string locale)
        {
            var programLabel = programInfoProvider.Value.GetProgramSlotDisplayString(programIndex.ToProgramSlot(), locale);
            var soundSlotLabel = stringResolver.Value.GetString($"String.TinnitusGuideReport.NoiseType.{soundName}", locale);
            return string.Format(CurrentCulture, stringResolver.Value.GetString("String.TinnitusGuideReport.Programs.Label.Format(Program.NoiseName)"), programLabel, soundSlotLabel);
        }

        /// <summary>
        /// The client summary is loaded only when the fitting has a ClientId; otherwise the name
        /// stays an empty string and the item is still added with an empty description.
        /// </summary>
        private void InitializeClientInformation(string locale)
        {
            var client = fittingSupport.Value.ClientId != null ? clientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId) : null;
            var clientInformation = new HierarchicalUIData
            {
                LabelKey = "String.TinnitusGuideReport.ClientInformation.Header",
                Locale = locale
            };

            var clientName = string.Empty;
            if (client != null)
            {
                var clientNameFormatText = stringResolver.Value.GetString("String.TinnitusGuideReport.ClientInformation.ClientName.Format(FirstName.LastName)", locale);
                clientName = string.Format(CurrentCulture, clientNameFormatText, client.FirstName, client.LastName);
            }
            var clientNameItem = new UIDataItem
            {
                LabelKey = "String.TinnitusGuideReport.ClientInformation.ClientName.Label",
                Locale = locale,
                Description = clientName
            };
            // The same clientNameItem instance is placed both in the client-information group and
            // in ReportSubHeaderData, so a change to one shows in both.
            clientInformation.Items.Add(clientNameItem);
            ReportSubHeaderData = new UICollection<UIDataItem>
            {
                clientNameItem
            };

            // Assigned only after the group is fully populated.
            ClientInformation = clientInformation;
        }

        /// <summary>
        /// Returns the per-side program rows and the optional binaural notice. The notice is built
        /// only when the program-switch overview reports binaural coordination, and otherwise is
        /// null.
        /// </summary>
        private Tuple<ObservableSideable<HierarchicalUIData>, UIDataItem> InitializeProgramInformation(string locale)
        {
            var soundNames = tinnitusSupport.Value.GetProgramSlotToTinnitusSoundNameMap(FittingSessionId);
            var activeTinnitusPrograms = tinnitusSupport.Value.GetActiveTinnitusProgramSlots(FittingSessionId);
            var currentProgramConfiguration = programManager.Value.GetCurrentConfiguration(FittingSessionId);
            // The dictionary indexer throws KeyNotFoundException if no overview reported the
            // ProgramSwitch behavior.
            var tinnitusControlOverview = overviews[LocalControlBehavior.ProgramSwitch];

            var binauralNotice = tinnitusControlOverview.IsBinauralCoordinationEnabled ? new UIDataItem
            {
                LabelKey = "String.TinnitusGuideReport.ProgramChange.Binaural.Label",
                Locale = locale
            } : null;

            return Tuple.Create(InitializeProgramInformation(currentProgramConfiguration, soundNames, activeTinnitusPrograms, tinnitusControlOverview, locale), binauralNotice);
        }

        // The per-side program rows (no file held this overload; written from its caller above): each active tinnitus program a
        // side holds, labelled with its sound name as the wearing-time grid labels it, under the program-switch overview's text for that side.
        private ObservableSideable<HierarchicalUIData> InitializeProgramInformation(Sideable<InstrumentPrograms> programConfiguration, IDictionary<ProgramSlot, string> soundNames, IEnumerable<ProgramSlot> activeTinnitusPrograms, LocalControlsOverview overview, string locale)
        {
            var programs = new ObservableSideable<HierarchicalUIData>();
            // Sides with no selected instrument get no entry at all rather than an empty one.
            foreach (var side in programConfiguration.StrictSides())
            {
                if (!selectionSupport.Value.HasInstrument(side))
                {
                    continue;
                }

                // The side's description is the first item of the overview's data for that side,
                // or null when the overview, the side entry or its items are missing.
                var sidePrograms = new HierarchicalUIData { Locale = locale, Description = overview?[side]?.Items.FirstOrDefault()?.Description };
                var programCount = programConfiguration.Value(side)?.Programs?.Length ?? 0;
                // A slot is kept only if its index fits within the side's program count and it has
                // a sound name. For example, with 3 programs on a side and active slots at indexes
                // 1 and 4, only index 1 can appear. A null configuration gives a count of 0, so
                // that side gets no rows.
                foreach (var programSlot in activeTinnitusPrograms.Where(slot => slot.ToProgramIndex() < programCount && soundNames.ContainsKey(slot)))
                {
                    sidePrograms.Items.Add(new UIDataItem { Label = ProgramWithSoundNameLabel(programSlot.ToProgramIndex(), soundNames[programSlot], locale), Locale = locale });
                }

                programs[side] = sidePrograms;
            }

            return programs;
        }

        /// <summary>
        /// For example, 24 or more hours prints the "no limit" text, and 8 is formatted through the
        /// hours entry string with the current culture.
        /// </summary>
        private string HoursToString(double hours, string locale)
        {
            return hours >= MaxWearingTimePerDay
                ? stringResolver.Value.GetString("String.MaxWearingTimetable.NoLimit", locale)
                : string.Format(CurrentCulture, stringResolver.Value.GetString("String.MaxWearingTimetable.HoursEntry.Format(Hours)", locale), hours);
        }

        /// <summary>
        /// Builds the grid header, with the program column as the group label and the startup- and
        /// maximum-volume columns as its two items, plus one row per active tinnitus program whose
        /// two child cells line up with those columns.
        /// </summary>
        private Tuple<HierarchicalUIData, UICollection<HierarchicalUIData>> InitializeMaxWearingTimeGrid(string locale)
        {
            var soundNames = tinnitusSupport.Value.GetProgramSlotToTinnitusSoundNameMap(FittingSessionId);
            var activeTinnitusPrograms = tinnitusSupport.Value.GetActiveTinnitusProgramSlots(FittingSessionId).ToList();

            var headers = new HierarchicalUIData
            {
                LabelKey = "String.TinnitusGuideReport.MaximumWearingTime.TableHeaders.Program",
                Locale = locale
            };
            headers.Items.Add(new UIDataItem
            {
                LabelKey = "String.TinnitusGuideReport.MaximumWearingTime.TableHeaders.StartupVolume",
                Locale = locale
            });
            headers.Items.Add(new UIDataItem
            {
                LabelKey = "String.TinnitusGuideReport.MaximumWearingTime.TableHeaders.MaxVolume",
                Locale = locale
            });

            // Presence is read once per side and used in every row. An absent side contributes the
            // 24-hour fallback, which leaves the minimum to the other side.
            var hasRightInstrument = selectionSupport.Value.HasRightInstrument;
            var hasLeftInstrument = selectionSupport.Value.HasLeftInstrument;

            var items = new UICollection<HierarchicalUIData>();
            foreach (var programSlot in activeTinnitusPrograms)
            {
                var programIndex = programSlot.ToProgramIndex();
                var programLabel = ProgramWithSoundNameLabel(programIndex, soundNames[programSlot], locale);

                // The wearing-time entry for this slot, or null when none matches; the
                // null-conditional chains below then fall back to MaxWearingTimePerDay.
                var soundMaxDuration = tinnitusSupport.Value.GetWearingTimes(FittingSessionId).FirstOrDefault(t => t.ProgramSlot == programSlot);
                // Takes the stricter, lower of the two sides' default-hours values. For example,
                // right 6 and left 10 gives 6. With only a right instrument the left term is 24,
                // so right 6 gives 6. With no data on either side the result is 24, which prints
                // as no limit.
                var minVolumeLevel = Math.Min(hasRightInstrument ? soundMaxDuration?.DefaultHours?.Right ?? MaxWearingTimePerDay : MaxWearingTimePerDay,
                                              hasLeftInstrument ? soundMaxDuration?.DefaultHours?.Left ?? MaxWearingTimePerDay : MaxWearingTimePerDay);
                // The same rule applied to MaximumHours, which feeds the maximum-volume column.
                var maxVolumeLevel = Math.Min(hasRightInstrument ? soundMaxDuration?.MaximumHours?.Right ?? MaxWearingTimePerDay : MaxWearingTimePerDay,
                                              hasLeftInstrument ? soundMaxDuration?.MaximumHours?.Left ?? MaxWearingTimePerDay : MaxWearingTimePerDay);

                var value = new HierarchicalUIData
                {
                    Label = programLabel,
                    Items =
                    {
                        new HierarchicalUIData
                        {
                            Label = HoursToString(minVolumeLevel, locale)
                        },
                        new HierarchicalUIData
                        {
                            Label = HoursToString(maxVolumeLevel, locale)
                        }
                    }
                };
                items.Add(value);
            }
            return Tuple.Create(headers, items);
        }

        /// <summary>
        /// Adds a note row only when a matching trimmer exists and its value is one of the three
        /// enabling strings; otherwise the group is left unchanged. A match needs the unit to be
        /// EndUserSettings or IndicatorGeneral, the trimmer name to be equal, and the trimmer-index
        /// path part to equal the side's name. The first match wins. GraphicKey is one-based, so
        /// notesIndex 2 gives "UserInstruction.Notes3".
        /// </summary>
        private static void AddItem(HierarchicalUIData dataGroup, StrictSide side, Trimmer[] trimmers, string trimmerName, string labelKey, int notesIndex, string locale)
        {
            string[] possibleUnits = new[] { "EndUserSettings", "IndicatorGeneral" };
            string[] possibleValues = new[] { "Enable", "enable_spoken", "enable_tonal" };

            var trimmer = trimmers.FirstOrDefault(trimmer => possibleUnits.Contains(TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Unit)) &&
                                                             TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Trimmer) == trimmerName &&
                                                             TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.TrimmerIndex) == side.ToString());

            if (trimmer != null && possibleValues.Contains(trimmer.Value))
            {
                var item = new UIDataItem
                {
                    LabelKey = labelKey,
                    GraphicKey = $"UserInstruction.Notes{notesIndex + 1}",
                    Locale = locale
                };
                dataGroup.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns an empty, unlabelled group when the overview is null, the side has no instrument
        /// in the overview, or the control is disabled on that side. Otherwise it labels the group
        /// with the active tinnitus programs and adds up to two note rows.
        /// </summary>
        private HierarchicalUIData InitializeVolumeControlTinnitusSideData(LocalControlsOverview overview, StrictSide side, Trimmer[] trimmers, ProgramSlot[] tinnitusActivePrograms, string locale)
        {
            var data = new HierarchicalUIData();
            if (overview == null || !overview.HasInstrument[side] || !overview.IsEnabled.Value(side))
            {
                return data;
            }

            data.Label = programInfoProvider.Value.GetProgramsDisplayString(tinnitusActivePrograms, "String.TinnitusGuideReport.VolumeControl.Tinnitus.Label");
            // SingleOrDefault throws if the overview's side data holds more than one item, so this
            // requires at most one.
            data.Description = overview[side].Items.SingleOrDefault()?.Description;

            // The call order fixes the row order: the min/max note (graphic Notes3) comes before
            // the preferred-volume note (graphic Notes2).
            AddItem(data, side, trimmers, "TinnitusVolumeControlLimitOnOff", "String.TinnitusGuideReport.VolumeControl.MinMaxVolume.Label", 2, locale);
            AddItem(data, side, trimmers, "TinnitusPreferredVolumeControlOnOff", "String.TinnitusGuideReport.VolumeControl.PreferredVolume.Label", 1, locale);

            return data;
        }

        /// <summary>
        /// Yields an empty sideable when there is no overview. Otherwise it fills only the
        /// overview's sides that also have a selected instrument in the current selection.
        /// </summary>
        private ObservableSideable<HierarchicalUIData> InitializeVolumeControlTinnitusInformation(LocalControlsOverview tinnitusOverview, Trimmer[] trimmers, ProgramSlot[] tinnitusActivePrograms, string locale)
        {
            var volumeControl = new ObservableSideable<HierarchicalUIData>();
            if (tinnitusOverview == null)
            {
                return volumeControl;
            }

            foreach (var side in tinnitusOverview.Sides)
            {
                if (selectionSupport.Value.HasInstrument(side))
                {
                    var volumeControlValue = InitializeVolumeControlTinnitusSideData(tinnitusOverview, side, trimmers, tinnitusActivePrograms, locale);
                    volumeControl[side] = volumeControlValue;
                }
            }

            return volumeControl;
        }

        private ObservableSideable<HierarchicalUIData> InitializeTinnitusVolumeControl(Trimmer[] trimmers, string locale, out bool isVolumeControlBinaural)
        {
            // True when either side's TinnitusVolumeControlOnOff trimmer value is set; if neither
            // is, the whole section is omitted.
            var hasTinnitusVolumeControl = StrictSides.Both.Any(side => PushButtonTrimmerHelper.ExtractTrimmerValue(trimmers, side, "TinnitusVolumeControlOnOff"));
            if (!hasTinnitusVolumeControl)
            {
                // An out parameter must be assigned on every return path, so the early exit sets
                // it to false.
                isVolumeControlBinaural = false;
                return null;
            }

            var volumeControlOverview = overviews[LocalControlBehavior.VolumeControl]; // TinnitusVolumeControlOverview's Behavior (a VolumeControlOverview)
            isVolumeControlBinaural = volumeControlOverview.IsBinauralCoordinationEnabled;

            // The slots are materialized once so that each side reuses the same array for its
            // label.
            var tinnitusActivePrograms = tinnitusSupport.Value.GetActiveTinnitusProgramSlots(FittingSessionId).ToArray();

            var volumeControl = InitializeVolumeControlTinnitusInformation(volumeControlOverview, trimmers, tinnitusActivePrograms, locale);
            return volumeControl;
        }

        /// <summary>
        /// Mute counts as enabled when either side has a MuteOnOff trimmer whose value is true. A
        /// side without the trimmer counts as disabled rather than causing an error.
        /// </summary>
        private static bool InitializeIsMuteEnabled(Trimmer[] trimmers)
        {
            return StrictSides.Both.Any(side =>
            {
                var trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "MuteOnOff");
                return trimmer != null && PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
            });
        }
    }
}
