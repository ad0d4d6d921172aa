/*
 * Builds the data behind a printable audio clip report: the client's name, numbered callouts for
 * the front and back images of the clip, the programs on each ear, a fixed table of remote button
 * actions, and the ringtone beeps that are switched on. Initialize runs the base setup first, then
 * creates the program label helper that the program section needs, then fills each section in
 * turn. Each section writes into its own bindable property. Program and ringtone data are read
 * through FittingSessionId. A tinnitus warning is set as a side effect while the program labels
 * are built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
// using Phoenix.Config.Extensions.Features;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.Acoustics;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.HardwareService;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls; // ILocalControlsSupport (the base ReportViewModelBase takes it from there)
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Reports;
using Galmeria.Phoenix.GenieViews.UserInstructionReport;
using EnumerableExtensions = Galmeria.Phoenix.CommonUI.EnumerableExtensions;

namespace Galmeria.Phoenix.GenieViews.AudioClipReport
{
    /// <summary>
    /// Not a singleton, so each resolve yields a fresh instance. This matters because Initialize
    /// appends to ReportSubHeaderData and to item collections. A reused instance would pile up
    /// duplicate rows.
    /// </summary>
    [Export(typeof(AudioClipReportViewModel), IsSingleton = false)]

    public class AudioClipReportViewModel : ReportViewModelBase, IAudioClipReportViewModel
    {
        /// <summary>
        /// Filled only for sides where an instrument is present. Other sides are left unset.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> Programs { get; } = new ObservableSideable<HierarchicalUIData>();
        /// <summary>
        /// Left and Right are used as two image slots here. Left holds the front of the clip and
        /// Right holds the back.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> AudioClipImage { get; } = new ObservableSideable<HierarchicalUIData>();
        /// <summary>
        /// Holds the same client name item object that is also added to ClientInformation.Items.
        /// </summary>
        public UICollection<UIDataItem> ReportSubHeaderData { get; } = new UICollection<UIDataItem>();
        public ObservableSideable<HierarchicalUIData> Ringtones { get; } = new ObservableSideable<HierarchicalUIData>();

        /// <summary>
        /// Each dependency is resolved at its first .Value access, which happens during Initialize
        /// and not during construction.
        /// </summary>
        private readonly Lazy<IOfficeClientManager> clientManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IProgramChangeInfoSupport> programChangeInfoSupport;
        private readonly Lazy<ICustomLabels> customLabels;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Null until Initialize runs. InitializeProgram dereferences it, so the program section
        /// must come after its creation.
        /// </summary>
        private ProgramLabelsCreator programLabelsCreator;
        /// <summary>
        /// A ringtone trimmer counts as on only when its value exactly matches one of these
        /// strings. Any other value, including null, leaves that ringtone out of the report.
        /// </summary>
        private readonly string[] ringtoneTrimmerEnabledValues = { "Enable", "enable_tonal" };

        /// <summary>
        /// The constructor only stores dependencies and forwards the rest to the base. No data is
        /// loaded until Initialize.
        /// </summary>
        [ImportingConstructor]
        public AudioClipReportViewModel(IViewModelSupport viewModelSupport, Lazy<IOfficeClientManager> clientManager, Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITrimmerManager> trimmerManager, Lazy<IAcousticsManager> acousticsManager, Lazy<IFittingSupport> fittingSupport, Lazy<IProgramManager> programManager,
            Lazy<IProgramChangeInfoSupport> programChangeInfoSupport, Lazy<ICustomLabels> customLabels, Lazy<ITinnitusSupport> tinnitusSupport, Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<Galmeria.Phoenix.CommonUI.ISortingService> sortingService, Lazy<IProgramInfoProvider> programInfoProvider, Lazy<ISelectionSupport> selectionSupport, Lazy<ILocalControlsSupport> localControlsSupport)
            : base(viewModelSupport, trimmerManager, frequencyLoweringTrimmerHelper, temporarySessionManager, acousticsManager, sortingService, localControlsSupport)
        {
            this.clientManager = clientManager;
            this.fittingSupport = fittingSupport;
            this.programManager = programManager;
            this.programChangeInfoSupport = programChangeInfoSupport;
            this.customLabels = customLabels;
            this.tinnitusSupport = tinnitusSupport;
            this.programInfoProvider = programInfoProvider;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Replaced as a whole object at the end of InitializeRemoteControlActions. The grid is
        /// only exposed once it is complete.
        /// </summary>
        public RemoteControlActionsGridData RemoteControlActions { get; set; }
        /// <summary>
        /// Stays null unless a listed program reports muted tinnitus. It is stored through the
        /// base's backing-value mechanism.
        /// </summary>
        public UIDataItem TinnitusMutedProgramsWarning
        {
            get
            {
                return GetBackingValue<UIDataItem>(nameof(TinnitusMutedProgramsWarning));
            }
            private set
            {
                SetBackingValue(value, nameof(TinnitusMutedProgramsWarning));
            }
        }

        /// <summary>
        /// The order matters: base.Initialize comes first, and programLabelsCreator must exist
        /// before InitializeProgramInformation calls InitializeProgram.
        /// </summary>
        public override void Initialize(object state, string locale)
        {
            base.Initialize(state, locale);
            programLabelsCreator = new ProgramLabelsCreator(FittingSessionId, locale, this.tinnitusSupport, this.programInfoProvider);
            InitializeClientInformation(locale);
            InitializeAudioClipInformation(locale);
            InitializeProgramInformation(locale);
            InitializeRemoteControlActions(locale);
            InitializeRingtones(locale);
        }

        private void InitializeClientInformation(string locale)
        {
            // With no client id the summary stays null, and the client name later becomes an empty
            // string. A null summary returned by LoadClientSummary takes the same path.
            var currentClientSummary = fittingSupport.Value.ClientId != null ? clientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId) : null;

            ClientInformation = new HierarchicalUIData
            {
                LabelKey = "String.UserInstructionReport.ClientInformation.Header",
                Locale = locale
            };

            string clientNameString = string.Empty;
            if (currentClientSummary != null)
            {
                // The localized format receives FirstName as argument 0 and LastName as argument
                // 1. The formatting uses CurrentCulture rather than the report locale.
                string format = "String.UserInstructionReport.ClientInformation.ClientName.Format(FirstName.LastName)".GetString(locale);
                clientNameString = string.Format(CultureInfo.CurrentCulture, format, currentClientSummary.FirstName, currentClientSummary.LastName);
            }

            var clientNameItem = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.ClientName.Label",
                Locale = locale,
                Description = clientNameString
            };

            // The same item instance goes to both collections, so the sub-header and the client
            // section show one shared object.
            ReportSubHeaderData.Add(clientNameItem);
            ClientInformation.Items.Add(clientNameItem);
        }

        private void InitializeAudioClipInformation(string locale)
        {
            // Callout numbers run on across both images. Front gets Microphones 1, ChargingSocket
            // 2, StatusIndcator 3 and PowerIndicator 4. Back continues at 5 with MultiButton, then
            // 6 and 7.
            int startDescriptionIndex = 1;
            AudioClipImage[StrictSide.Left] = CreateAudioClipSideDefinition("AudioClipFront", startDescriptionIndex, locale, "Microphones", "ChargingSocket", "StatusIndcator", "PowerIndicator");

            startDescriptionIndex = 5;
            AudioClipImage[StrictSide.Right] = CreateAudioClipSideDefinition("AudioClipBack", startDescriptionIndex, locale, "MultiButton", "VolumeUp", "VolumeDown");
        }

        /// <summary>
        /// Turns each suffix into a label item whose Description is a running number starting at
        /// startDescriptionIndex. The parameter is captured by the lambda and post-incremented per
        /// item, so three suffixes starting at 5 yield 5, 6 and 7.
        /// </summary>
        private static HierarchicalUIData CreateAudioClipSideDefinition(string graphicCoreKey, int startDescriptionIndex, string locale, params string[] descriptionSuffixes)
        {
            var imageData = new HierarchicalUIData
                            {
                                GraphicKey = graphicCoreKey,
                                Locale = locale
                            };

            // Select is lazy, and ForEach drives it exactly once. Enumerating the projection a
            // second time would keep counting from where it stopped.
            descriptionSuffixes.Select(descSuffix =>
                                       new UIDataItem
                                       {
                                           LabelKey = $"String.AudioClipReport.ImageDescription.{descSuffix}",
                                           Description = startDescriptionIndex++,
                                           Locale = locale
                                       })
                               .ForEach(dataItem => imageData.Items.Add(dataItem));

            return imageData;
        }

        /// <summary>
        /// The header row is a node whose own LabelKey is the button column, with the action and
        /// outcome columns as its items. Every data row produced below follows that same
        /// three-column shape.
        /// </summary>
        private void InitializeRemoteControlActions(string locale)
        {
            RemoteControlActionsGridData remoteControlActions = new RemoteControlActionsGridData
            {
                Headers = new HierarchicalUIData
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Headers.Button",
                    Locale = locale
                }
            };

            remoteControlActions.Headers.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Headers.Action",
                    Locale  = locale
                });

            remoteControlActions.Headers.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Headers.WillHappen",
                    Locale  = locale
                });

            // AddRange fully enumerates the iterator here, and that is the only point where the
            // rows are actually built.
            remoteControlActions.Items.AddRange(CreateRemoteControlActionsItems(locale));

            RemoteControlActions = remoteControlActions;
        }

        /// <summary>
        /// Iterator that yields seven rows in fixed order: Multi medium, short and long; VolUp
        /// short and medium; VolDown short and medium. Each row is the button label followed by an
        /// action item and an outcome item. Each enumeration creates new objects.
        /// </summary>
        private static IEnumerable<HierarchicalUIData> CreateRemoteControlActionsItems(string locale)
        {
            var multiMediumPressItem = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Buttons.Multi",
                Locale = locale
            };
            multiMediumPressItem.Items.Add(new UIDataItem
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Actions.MediumPress",
                Locale = locale
            });
            multiMediumPressItem.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Items.WillHappen.MultiMediumPress",
                    Locale  = locale
                });
            yield return multiMediumPressItem;

            var multiShortPressItem = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Buttons.Multi",
                Locale = locale
            };
            multiShortPressItem.Items.Add(new UIDataItem
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Actions.ShortPress",
                Locale = locale
            });
            multiShortPressItem.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Items.WillHappen.MultiShortPress",
                    Locale  = locale
                });
            yield return multiShortPressItem;

            var multiLongPressItem = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Buttons.Multi",
                Locale = locale
            };
            multiLongPressItem.Items.Add(new UIDataItem
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Actions.LongPress",
                Locale = locale
            });
            multiLongPressItem.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Items.WillHappen.MultiLongPress",
                    Locale  = locale
                });
            yield return multiLongPressItem;

            var volUpShortPressItem = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Buttons.VolUp",
                Locale = locale
            };
            volUpShortPressItem.Items.Add(new UIDataItem
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Actions.ShortPress",
                Locale = locale
            });
            volUpShortPressItem.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Items.WillHappen.VolUpShortPress",
                    Locale  = locale
                });
            yield return volUpShortPressItem;

            // This row pairs the VolUp button with the medium press action and its medium press
            // outcome.
            var volUpLongPressItem = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Buttons.VolUp",
                Locale = locale
            };
            volUpLongPressItem.Items.Add(new UIDataItem
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Actions.MediumPress",
                Locale = locale
            });
            volUpLongPressItem.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Items.WillHappen.VolUpMediumPress",
                    Locale  = locale
                });
            yield return volUpLongPressItem;

            var volDownShortPressItem = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Buttons.VolDown",
                Locale = locale
            };
            volDownShortPressItem.Items.Add(new UIDataItem
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Actions.ShortPress",
                Locale = locale
            });
            volDownShortPressItem.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Items.WillHappen.VolDownShortPress",
                    Locale  = locale
                });
            yield return volDownShortPressItem;

            // This row pairs the VolDown button with the medium press action and its medium press
            // outcome.
            var volDownLongPressItem = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Buttons.VolDown",
                Locale = locale
            };
            volDownLongPressItem.Items.Add(new UIDataItem
            {
                LabelKey = "String.AudioClipReport.RemoteControlActions.Items.Actions.MediumPress",
                Locale = locale
            });
            volDownLongPressItem.Items.Add(
                new UIDataItem
                {
                    LabelKey = "String.AudioClipReport.RemoteControlActions.Items.WillHappen.VolDownMediumPress",
                    Locale  = locale
                });
            yield return volDownLongPressItem;
        }

        /// <summary>
        /// Reads the current program configuration, the custom slot labels for the locale and the
        /// per-side program change flags. It then builds program data only for sides that have an
        /// instrument.
        /// </summary>
        private void InitializeProgramInformation(string locale)
        {
            var instrumentsPrograms = programManager.Value.GetCurrentConfiguration(FittingSessionId);
            var slotDescriptions = customLabels.Value.GetCustomLabelsForLocale(locale);
            var isProgramChangeEnabled = programChangeInfoSupport.Value.ProgramChangeEnabledBinaurally();

            foreach (var side in instrumentsPrograms.StrictSides())
            {
                if (selectionSupport.Value.HasInstrument(side))
                {
                    // Per-side flag that decides whether programs beyond the first are listed for
                    // this ear.
                    bool programChangeEnabled = isProgramChangeEnabled.Value(side);
                    Programs[side] = InitializeProgramSideData(instrumentsPrograms.Value(side), slotDescriptions, programChangeEnabled, locale);
                }
            }
        }

        /// <summary>
        /// Returns an empty node with no header when the side has no programs. Otherwise, index 0
        /// is always listed and the other programs only when program change is enabled. Example:
        /// four programs with program change disabled give one item, and with it enabled give four.
        /// </summary>
        private HierarchicalUIData InitializeProgramSideData(InstrumentPrograms instrumentPrograms, SlotDescription[] slotDescriptions, bool programChangeEnabled, string locale)
        {
            var hierarchicalUIData = new HierarchicalUIData();
            if (instrumentPrograms?.Programs == null || instrumentPrograms.Programs.Length == 0)
            {
                return hierarchicalUIData;
            }

            hierarchicalUIData.LabelKey = "String.UserInstructionReport.ProgramInformation.Header";
            hierarchicalUIData.Locale = locale;

            for (var i = 0; i < instrumentPrograms.Programs.Length; i++)
            {
                // The slot id is what custom labels are keyed by, so the loop index has to be
                // converted before matching.
                var programSlot = CommonUI.Support.ProgramManagerHelper.ToProgramSlot(i); // 174's helper (Support alone binds to GenieViews.Support here)
                // Null when no custom label exists for the slot, and that null is passed on to the
                // label creator. SingleOrDefault throws if two descriptions share a slot id.
                var customLabelSlot = slotDescriptions.SingleOrDefault(c => c.SlotId == programSlot);

                if (i == 0 || programChangeEnabled)
                {
                    var program = InitializeProgram(instrumentPrograms.Programs[i], customLabelSlot, locale);
                    hierarchicalUIData.Items.Add(program);
                }
            }

            return hierarchicalUIData;
        }

        private UIDataItem InitializeProgram(SlotConfiguration instrumentProgram, SlotDescription customLabelSlot, string locale)
        {
            // The label creator also reports through mutedTinnitus whether this program mutes
            // tinnitus output.
            string programLabel = programLabelsCreator.GetProgramLabel(instrumentProgram, customLabelSlot, true, out bool mutedTinnitus);

            // Setting the warning text only once
            if (mutedTinnitus && TinnitusMutedProgramsWarning == null)
            {
                // The localized label text is inserted into the localized format. Because of the
                // null check, the first muted program on either side sets the warning and later
                // ones keep it.
                string labelText = "String.UserInstructionReport.ProgramChange.MutedTinnitus.WearTimeWarning.Label".GetString(locale);
                string warningFormatterString = "String.UserInstructionReport.ProgramChange.MutedTinnitus.WearTimeWarning.Format(Label)".GetString(locale);
                TinnitusMutedProgramsWarning = new UIDataItem()
                {
                    Label = string.Format(CultureInfo.CurrentCulture, warningFormatterString, labelText),
                    Locale = locale
                };
            }

            // Only the label and locale reach the report; the muted flag is used solely for the
            // warning above.
            return new UIDataItem
            {
                Label = programLabel,
                Locale = locale
            };
        }

        /// <summary>
        /// Both sides are always filled, even without an instrument, unlike Programs.
        /// </summary>
        private void InitializeRingtones(string locale)
        {
            Ringtones[StrictSide.Left] = InitializeRingtonesSide(StrictSide.Left, locale);
            Ringtones[StrictSide.Right] = InitializeRingtonesSide(StrictSide.Right, locale);
        }

        /// <summary>
        /// The header is always present. Items are added only for trimmers whose value is in
        /// ringtoneTrimmerEnabledValues, so a side with no enabled beeps shows just the header.
        /// </summary>
        private HierarchicalUIData InitializeRingtonesSide(StrictSide side, string locale)
        {
            var hierarchicalUIData = new HierarchicalUIData
            {
                LabelKey = "String.AudioClipReport.Ringtones.Side.Label",
                Locale = locale
            };

            foreach (var trimmer in this.GetRingtonesTrimmers(side))
            {
                if (ringtoneTrimmerEnabledValues.Contains(trimmer.Value))
                {
                    hierarchicalUIData.Items.Add(CreateRingtoneDataItem(trimmer, locale));
                }
            }

            return hierarchicalUIData;
        }

        private Trimmer[] GetRingtonesTrimmers(StrictSide side)
        {
            // Six candidate paths cover three beep sources under two trimmer groups. Each one is
            // expanded through QueryTrimmerPaths and the results are flattened. A path with no
            // matches contributes nothing before the trimmers are fetched in one call.
            var trimmerPaths = new[]
            {
                    TrimmerPathHelper.Create(SystemPart.Instrument, side, "IndicatorGeneral", "AudioClipLandlineBeepOnOff"),
                    TrimmerPathHelper.Create(SystemPart.Instrument, side, "IndicatorGeneral", "AudioClipMobileBeepOnOff"),
                    TrimmerPathHelper.Create(SystemPart.Instrument, side, "IndicatorGeneral", "AudioClipVoIPBeepOnOff"),
                    TrimmerPathHelper.Create(SystemPart.Instrument, side, "EndUserSettings", "AudioClipLandlineBeepOnOff"),
                    TrimmerPathHelper.Create(SystemPart.Instrument, side, "EndUserSettings", "AudioClipMobileBeepOnOff"),
                    TrimmerPathHelper.Create(SystemPart.Instrument, side, "EndUserSettings", "AudioClipVoIPBeepOnOff"),
             }.Select(path => TrimmerManager.Value.QueryTrimmerPaths(FittingSessionId, path))
              .SelectMany(p => p)
              .ToArray();

            return TrimmerManager.Value.GetTrimmers(FittingSessionId, trimmerPaths);
        }

        /// <summary>
        /// The label key is built from the Source part of the trimmer path. The description is the
        /// fixed On key, because only enabled trimmers reach this method.
        /// </summary>
        private UIDataItem CreateRingtoneDataItem(Trimmer trimmer, string locale)
        {
            return new UIDataItem()
            {
                Locale = locale,
                LabelKey = $"String.AudioClipReport.Ringtones.Items.{TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Source)}.Label",
                DescriptionKey = "String.Reports.On.Label"
            };
        }
    }

    /// <summary>
    /// Keeps the column headers apart from the data rows, which live in the inherited Items.
    /// </summary>
    public class RemoteControlActionsGridData : HierarchicalUIData
    {
        public HierarchicalUIData Headers {get; set;}
    }
}
