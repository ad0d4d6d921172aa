/*
 * Turns the trimmer values of one fitting session into client-report content. CreatePrograms walks
 * the current program configuration slot by slot. For each slot, CreateProgram fills one
 * ClientReportProgram per side with a gain/MPO grid, a compression-ratio grid and a list of
 * label/description items. Most item text is carried as resource keys built from trimmer values
 * and resolved later with input.Locale; only a few values are formatted here through
 * IPhoenixStringResolver and input.CurrentCulture. Items tied to a trimmer path pass through
 * ApplyTransferStatusEmphasisIfNeeded, and the ClientReportProgramDataInput given at construction
 * supplies session id, locale and display flags to every method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
// using Syrora.Galmeria.Entreprise.DomainConstants;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.CommonUI;
// using Galmeria.Phoenix.Application.CommonUI.Support;
// using Galmeria.Phoenix.Application.CommonUI.Support.RemoteAssistance;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.FrequencyLoweringRepository;
// using Galmeria.Phoenix.BusinessLogic.LocalLibrary;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
// using Galmeria.Phoenix.ClientData.Frequencies;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieCustomControls;
// using Galmeria.Phoenix.GenieViews.RemoteAssistance.ViewModel;

namespace Galmeria.Phoenix.GenieViews.ClientReport
{
    /// <summary>
    /// Encapsulates data callbacks for collecting information of the programs that has to be displayed on client report.
    /// </summary>
    [Export(typeof(ClientReportProgramData), IsSingleton = false)]
    public class ClientReportProgramData
    {
        #region Fields

        /// <summary>
        /// Per-report settings read throughout: session id, locale, culture, Show flags, CROS flag
        /// and the transfer-result paths that decide emphasis.
        /// </summary>
        private readonly ClientReportProgramDataInput input;
        /// <summary>
        /// Services are held as Lazy, so one that is never reached stays unresolved; CROS support,
        /// for example, is only touched when input.SupportCros is true.
        /// </summary>
        private readonly Lazy<IProgramChangeInfoSupport> programChangeInfoSupport;
        private readonly Lazy<Galmeria.Phoenix.CommonUI.Support.Tinnitus.ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// Query paths for the prescribed MPO matrix trimmer, with side and program slot left null.
        /// GetPrescribedMatrixTrimmers passes each one to QueryTrimmerPaths and fetches the
        /// trimmers for all returned paths. InitializeGain needs them when MPO is shown relative to
        /// the prescription.
        /// </summary>
        private static readonly string[] PrescribedMatrixTrimmerQueries =
        [
            TrimmerPath.Create(systemPart: SystemPart.Prescribed, side: null, programSlot: null, unitName: "Gain", trimmerName: "MPO")
        ];

        /// <summary>
        /// CreateProgram compares the side's rationale name with this value; the tonality row is
        /// added only on a match.
        /// </summary>
        private const string RationaleNalnl2 = "FVM.FittingRationale.NALNL2";
        /// <summary>
        /// Shared description keys; several sections map a trimmer value onto one of these two.
        /// </summary>
        private const string OnLabelKey = "String.Reports.On.Label";
        private const string OffLabelKey = "String.Reports.Off.Label";
        /// <summary>
        /// Appended to composed keys. For example, DFC value V gives
        /// String.ClientReport.ProgramData.DFC.V.Label.
        /// </summary>
        private const string LabelSuffix = ".Label";

        /// <summary>
        /// Maps each frequency-lowering trimmer name to its resource key prefix. The keys decide
        /// which detailed rows CreateFrequencyLoweringInformation can emit.
        /// AddFrequencyLoweringDetailedDataItem builds both the label key and the description key
        /// from the prefix.
        /// </summary>
        private readonly Dictionary<string, string> frequencyLoweringTrimmerLabels = new Dictionary<string, string>
        {
            { "Configuration", "String.ClientReport.ProgramData.FrequencyLowering.Configuration" },
            { "Weight", "String.ClientReport.ProgramData.FrequencyLowering.Weight" },
            { "RetainSource", "String.ClientReport.ProgramData.FrequencyLowering.RetainSource" }
        };

        #endregion

        #region Construction
        /// <summary>
        /// Only stores its arguments, so no service is resolved here; the first Value access on
        /// each Lazy happens once CreatePrograms is enumerated.
        /// </summary>
        [ImportingConstructor]
        public ClientReportProgramData(
            ClientReportProgramDataInput input,
            Lazy<IProgramChangeInfoSupport> programChangeInfoSupport,
            Lazy<Galmeria.Phoenix.CommonUI.Support.Tinnitus.ITinnitusSupport> tinnitusSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<IProgramManager> programManager,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ICROSSupport> crosSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ISelectionSupport> selectionSupport)
        {
            // The input is kept for the instance's lifetime, and every later lookup uses its
            // FittingSessionId and Locale.
            this.input = input;
            this.programChangeInfoSupport = programChangeInfoSupport;
            this.tinnitusSupport = tinnitusSupport;
            this.programInfoProvider = programInfoProvider;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.programManager = programManager;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            this.fittingSupport = fittingSupport;
            this.trimmerManager = trimmerManager;
            this.crosSupport = crosSupport;
            this.stringResolver = stringResolver;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Lets a caller create an instance with its own ClientReportProgramDataInput while the
        /// container supplies the services; the export is not a singleton, so separate reports do
        /// not share input.
        /// </summary>
        [ImportingFactory]
        public delegate ClientReportProgramData Factory(ClientReportProgramDataInput input);

        #endregion

        #region Class Methods

        /// <summary>
        /// Yields one ClientReportPrograms per program slot. The trimmer arrays are searched by
        /// path, and isTonal and isClientLanguageSelected only affect the tonality row.
        /// </summary>
        public IEnumerable<ClientReportPrograms> CreatePrograms(
            Trimmer[] trimmers,
            MatrixTrimmer[] matrixTrimmers,
            bool isTonal,
            bool isClientLanguageSelected)
        {
            // Because this method is an iterator, these calls run only when enumeration starts;
            // enumerating the result twice repeats them and rebuilds every program.
            var prescribedMatrixTrimmers = GetPrescribedMatrixTrimmers();

            // The configuration of the current session gives, per side, the programs that define
            // the slots.
            var instrumentPrograms = programManager.Value.GetCurrentConfiguration(input.FittingSessionId);

            // A missing side becomes an empty array, so the slot count and the index checks below
            // still work with only one side present.
            var leftPrograms = instrumentPrograms.Left != null ? instrumentPrograms.Left.Programs : [];
            var rightPrograms = instrumentPrograms.Right != null ? instrumentPrograms.Right.Programs : [];
            // Asked once per report rather than per slot; a false result skips the tinnitus
            // section on every side.
            var isTinnitusSupported = tinnitusSupport.Value.IsTinnitusSupported(input.FittingSessionId);

            // Slots are counted over the longer side. For example, 3 left and 2 right programs
            // give 3 slots, and slot 2 then has only a left value.
            var programsCount = Math.Max(leftPrograms.Length, rightPrograms.Length);
            // Gives a per-side flag that decides whether slots after the first are reported for
            // that side.
            var programChangeEnabledBinaurally = programChangeInfoSupport.Value.ProgramChangeEnabledBinaurally();
            for (var i = 0; i < programsCount; i++)
            {
                // Slot 0 is included whenever the side has it; later slots are included only on a
                // side whose program change flag is set. Example: 3 programs on each side with the
                // flag set only on the left give slots 1 and 2 a left value and a null right
                // value.
                var slotConfiguration = new Sideable<SlotConfiguration>
                {
                    Left = leftPrograms.Length > i && (i == 0 || programChangeEnabledBinaurally.Left) ? leftPrograms[i] : null,
                    Right = rightPrograms.Length > i && (i == 0 || programChangeEnabledBinaurally.Right) ? rightPrograms[i] : null
                };

                // The loop index becomes the ProgramSlot that CreateProgram uses to match trimmer
                // paths for this slot.
                var clientReportProgram = CreateProgram(programSlot: i.ToProgramSlot(),
                    slotConfiguration: slotConfiguration,
                    trimmers: trimmers,
                    matrixTrimmers: matrixTrimmers,
                    prescribedMatrixTrimmers: prescribedMatrixTrimmers,
                    isTinnitusSupported,
                    isTonal,
                    isClientLanguageSelected
                    );

                // Items are yielded one at a time, so a consumer that stops early leaves later
                // slots unbuilt.
                yield return clientReportProgram;
            }
        }

        private MatrixTrimmer[] GetPrescribedMatrixTrimmers()
        {
            // Flattens the paths returned for every query into one array, so the trimmers can be
            // fetched in a single call.
            var paths = PrescribedMatrixTrimmerQueries
                .SelectMany(q => trimmerManager.Value.QueryTrimmerPaths(input.FittingSessionId, q))
                .ToArray();
            // The result may hold fewer entries than expected; InitializeGain looks up the side
            // and slot MPO in it by path.
            return trimmerManager.Value.GetPrescribedMatrixTrimmers(input.FittingSessionId, paths);
        }

        /// <summary>
        /// Builds the report entry for one slot. Each side yields a ClientReportProgram whose item
        /// list is filled in a fixed order: feedback, reserve gain, automatics, noise suppression,
        /// tinnitus, frequency lowering, tonality. That order becomes the row order on the report.
        /// </summary>
        private ClientReportPrograms CreateProgram(ProgramSlot programSlot,
                                                   Sideable<SlotConfiguration> slotConfiguration,
                                                   Trimmer[] trimmers,
                                                   MatrixTrimmer[] matrixTrimmers,
                                                   MatrixTrimmer[] prescribedMatrixTrimmers,
                                                   bool isTinnitusSupported,
                                                   bool isTonal,
                                                   bool isClientLanguageSelected)
        {
            // The three Show flags are copied from input so the rendering side can decide which
            // parts of this program to draw.
            var program = new ClientReportPrograms
            {
                ShowBasicProgramInfo = input.ShowBasicProgramInfo,
                ShowGraphs = input.ShowGraphs,
                ShowNumbers = input.ShowNumbers
            };

            // Iterates the sides that StrictSides yields for this slot configuration; a side it
            // does not yield gets no ClientReportProgram assigned.
            foreach (var side in slotConfiguration.StrictSides())
            {
                // A new grid service per side supplies the read-only state per center frequency
                // that the gain and compression grids use to blank cells.
                var fittingGridGridService = new TrimmerBasedGridService(side, fittingSupport, trimmerManager);

                // The header passes side null, so the label describes the slot's program and
                // rationale without naming the side.
                ClientReportProgram sideProgram =
                    new()
                    {
                        Label =
                            programInfoProvider.Value.GetProgramHeaderDisplayString(
                                side: null,
                                slot: programSlot,
                                program: slotConfiguration.Value(side).ProgramValue,
                                rationale: slotConfiguration.Value(side).RationaleValue,
                                locale: input.Locale),
                        GraphViewName = new Galmeria.Phoenix.CommonUI.Support.FittingGraph.GraphName("PrintGraphs", side, programSlot).View,
                        Gain = InitializeGain(side, programSlot, matrixTrimmers, prescribedMatrixTrimmers, fittingGridGridService),
                        CompressionRatio = InitializeCompressionRatio(side, programSlot, matrixTrimmers, fittingGridGridService)
                    };

                // Feedback
                Trimmer trimmer = FeedbackManagerTrimmerHelper.TryGetSideTrimmer(trimmers, side, programSlot);
                // Null when no feedback trimmer exists for this side and slot; the row then shows
                // OffLabelKey.
                string transferSettingTrimmerValue = trimmer?.Value;

                // The row is always added. Value V gives
                // String.ClientReport.ProgramData.DFC.V.Label; a missing value gives OffLabelKey.
                var dirTrimmerValueItem =
                    new UIDataItem
                    {
                        LabelKey = "String.ClientReport.ProgramData.DFC.Label",
                        Locale = input.Locale,
                        DescriptionKey = transferSettingTrimmerValue != null
                        ? "String.ClientReport.ProgramData.DFC." + transferSettingTrimmerValue + LabelSuffix
                        : OffLabelKey
                    };
                sideProgram.Items.Add(dirTrimmerValueItem);

                // The path is null when no trimmer was found, which makes the emphasis check
                // return without change.
                ApplyTransferStatusEmphasisIfNeeded(dirTrimmerValueItem, trimmer?.Path);

                // Reserve Gain
                MatrixTrimmer reserveGainTrimmer = VolumeControlTrimmerHelper.TryGetSideTrimmer(matrixTrimmers, side, programSlot, "ReserveGain");

                // Requires a non-empty first row so that Value[0][0] below stays in range;
                // otherwise no reserve gain row is added.
                if (reserveGainTrimmer != null && reserveGainTrimmer.Value != null && reserveGainTrimmer.Value.Length > 0 && reserveGainTrimmer.Value[0].Length > 0)
                {
                    // The format template is resolved for the report locale, but the number is
                    // formatted with input.CurrentCulture, so decimal separators follow that
                    // culture.
                    var formatString = stringResolver.Value.GetString("String.ReserveGain.Format(Value)", input.Locale);
                    var reserveGainValue = string.Format(input.CurrentCulture, formatString, reserveGainTrimmer.Value[0][0]);

                    var reserveGainItem =
                        new UIDataItem
                        {
                            LabelKey = "String.ClientReport.ProgramData.ReserveGain.Label",
                            Locale = input.Locale,
                            Description = reserveGainValue
                        };

                    // The emphasis step changes the item in place, so running it before Add gives
                    // the same result as running it after.
                    ApplyTransferStatusEmphasisIfNeeded(reserveGainItem, reserveGainTrimmer.Path);

                    sideProgram.Items.Add(reserveGainItem);
                }

                // Automatics
                CreateAutomaticsData(programSlot, trimmers, sideProgram);

                // Noise suppression programs
                CreateNoiseSuppressionData(programSlot, trimmers, sideProgram, side);

                // Tinnitus programs
                if (isTinnitusSupported)
                {
                    // Reached only when the session supports tinnitus; every side then gets at
                    // least the tinnitus sound row.
                    CreateTinnitusData(programSlot, side, trimmers, matrixTrimmers, sideProgram);
                }

                // Frequency lowering
                if (frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringSupported(input.FittingSessionId, trimmerManager.Value))
                {
                    // ApplyTransferStatusEmphasisIfNeeded is passed as the post-process action, so
                    // frequency-lowering rows follow the same emphasis rule as the other rows.
                    CreateFrequencyLoweringInformation(input.FittingSessionId, programSlot, side, sideProgram, trimmers, input.Locale, ApplyTransferStatusEmphasisIfNeeded);
                }

                // Tonality
                if (slotConfiguration.Value(side).RationaleValue?.Name == RationaleNalnl2 & isClientLanguageSelected)
                {
                    // Added only when the side's rationale name equals RationaleNalnl2 and
                    // isClientLanguageSelected is true; a null rationale never matches.
                    var client = new UIDataItem
                    {
                        LabelKey = "String.ClientReport.ClientInformation.Tonality.Label",
                        Locale = input.Locale,
                        DescriptionKey = isTonal
                                            ? "String.ClientReport.ClientInformation.Tonality.Tonal"
                                            : "String.ClientReport.ClientInformation.Tonality.NotTonal"
                    };

                    sideProgram.Items.Add(client);
                }

                // Add to side
                program.Assign(side, sideProgram);
            }

            // Sides not yielded by StrictSides stay unassigned on the returned program.
            return program;
        }

        /// <summary>
        /// Adds the automatics rows for the slot. Lookups match slot, trimmer name and parameter
        /// group but not side, so both sides receive the same rows. SingleOrDefault throws
        /// InvalidOperationException if two trimmers match one lookup.
        /// </summary>
        private void CreateAutomaticsData(ProgramSlot programSlot, Trimmer[] trimmers, ClientReportProgram sideProgram)
        {
            Trimmer transientNoiseAttenuationTrimmer = null;
            // The description key is a prefix plus the raw value. For example, value V gives
            // String.ClientReport.InstrumentData.TransientNoiseAttenuation.V.
            transientNoiseAttenuationTrimmer = trimmers.SingleOrDefault(trimmer => trimmer.Path.GetPart(TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
                        trimmer.Path.GetPart(TrimmerPathKey.TrimmerName) == "TransientNoiseAttenuationBinaural" &&
                        trimmer.Path.GetPart(TrimmerPathKey.ParameterGroup) == "NoiseReduction");

            // A trimmer that is found but has a null value produces no row; every block below
            // follows the same rule.
            if (transientNoiseAttenuationTrimmer?.Value != null)
            {
                var transientNoiseAttenuationItem =
                        new UIDataItem
                        {
                            LabelKey = "String.ClientReport.InstrumentData.TransientNoiseAttenuation.Label",
                            Locale = input.Locale,
                            DescriptionKey = "String.ClientReport.InstrumentData.TransientNoiseAttenuation." + transientNoiseAttenuationTrimmer.Value
                        };
                sideProgram.Items.Add(transientNoiseAttenuationItem);
                ApplyTransferStatusEmphasisIfNeeded(transientNoiseAttenuationItem, transientNoiseAttenuationTrimmer.Path);
            }

            // The same lookup shape as above, only with a different trimmer name; the description
            // key again appends the raw value.
            Trimmer transientNoiseReductionTrimmer = trimmers.SingleOrDefault(
                trimmer =>
                        trimmer.Path.GetPart(TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
                        trimmer.Path.GetPart(TrimmerPathKey.TrimmerName) == "TransientNoiseReductionBinaural" &&
                        trimmer.Path.GetPart(TrimmerPathKey.ParameterGroup) == "NoiseReduction");

            if (transientNoiseReductionTrimmer?.Value != null)
            {
                var transientNoiseManagementItem =
                        new UIDataItem
                        {
                            LabelKey = "String.ClientReport.InstrumentData.TransientNoiseManagement.Label",
                            Locale = input.Locale,
                            DescriptionKey = "String.ClientReport.InstrumentData.TransientNoiseManagement." + transientNoiseReductionTrimmer.Value
                        };
                sideProgram.Items.Add(transientNoiseManagementItem);
                ApplyTransferStatusEmphasisIfNeeded(transientNoiseManagementItem, transientNoiseReductionTrimmer.Path);
            }

            // The wind noise trimmer is read from the NoiseReduction group like the two transient
            // trimmers.
            Trimmer windNoiseReductionTrimmer = trimmers.SingleOrDefault(
                        trimmer =>
                        trimmer.Path.GetPart(TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
                        trimmer.Path.GetPart(TrimmerPathKey.TrimmerName) == "NewBinauralWindNoiseReductionControl" &&
                        trimmer.Path.GetPart(TrimmerPathKey.ParameterGroup) == "NoiseReduction");

            // Value On maps to OnLabelKey; any other value shows OffLabelKey.
            if (windNoiseReductionTrimmer?.Value != null)
            {
                var windNoiseReductionItem =
                        new UIDataItem
                        {
                            LabelKey = "String.ClientReport.InstrumentData.NewWindNoiseReduction.Label",
                            Locale = input.Locale,
                            DescriptionKey = windNoiseReductionTrimmer.Value == "On" ? OnLabelKey : OffLabelKey
                        };
                sideProgram.Items.Add(windNoiseReductionItem);
                ApplyTransferStatusEmphasisIfNeeded(windNoiseReductionItem, windNoiseReductionTrimmer?.Path);
            }

            // This is the only automatics lookup in the BinauralProcessing group.
            Trimmer spatialNoiseReductionTrimmer = trimmers.SingleOrDefault(
                        trimmer =>
                        trimmer.Path.GetPart(TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
                        trimmer.Path.GetPart(TrimmerPathKey.TrimmerName) == "BinauralNoiseManagement" &&
                        trimmer.Path.GetPart(TrimmerPathKey.ParameterGroup) == "BinauralProcessing");

            // A read-only spatial noise reduction trimmer is left off the report. Value Enable
            // maps to On, and anything else maps to Off.
            if (spatialNoiseReductionTrimmer?.Value != null && !spatialNoiseReductionTrimmer.IsReadOnly)
            {
                var spatialNoiseReductionItem =
                        new UIDataItem
                        {
                            LabelKey = "String.ClientReport.InstrumentData.SpatialNoiseReduction.Label",
                            Locale = input.Locale,
                            DescriptionKey = spatialNoiseReductionTrimmer.Value == "Enable" ? OnLabelKey : OffLabelKey
                        };

                sideProgram.Items.Add(spatialNoiseReductionItem);
                ApplyTransferStatusEmphasisIfNeeded(spatialNoiseReductionItem, spatialNoiseReductionTrimmer.Path);
            }

            // The silencer trimmer is found the same way as the other NoiseReduction trimmers.
            Trimmer silencerControlTrimmer = trimmers.SingleOrDefault(
                        trimmer =>
                        trimmer.Path.GetPart(TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
                        trimmer.Path.GetPart(TrimmerPathKey.TrimmerName) == "SilencerControlBinaural" &&
                        trimmer.Path.GetPart(TrimmerPathKey.ParameterGroup) == "NoiseReduction");

            // This row is added only when the value is present and differs from On.
            if (silencerControlTrimmer?.Value != null && silencerControlTrimmer.Value != "On")
            {
                var silencerControlItem =
                    new UIDataItem
                    {
                        LabelKey = "String.ClientReport.InstrumentData.SilencerControl.Label",
                        Locale = input.Locale,
                        DescriptionKey = silencerControlTrimmer.Value == "On" ? OnLabelKey : OffLabelKey
                    };
                sideProgram.Items.Add(silencerControlItem);
                ApplyTransferStatusEmphasisIfNeeded(silencerControlItem, silencerControlTrimmer.Path);
            }
        }

        /// <summary>
        /// Adds the noise-suppression rows. Each row needs a trimmer with a value that is not
        /// read-only. Most label and description keys come from
        /// GetVariantBasedNoiseSuppressionLabelKey, called with a prefix, a name and a suffix.
        /// </summary>
        protected void CreateNoiseSuppressionData(ProgramSlot programSlot, Trimmer[] trimmers, ClientReportProgram sideProgram, StrictSide side)
        {
            // With CROS support on and this slot in CROS receiver mode, the whole section is
            // skipped. This check takes the session id from fittingSupport, not from input.
            if (input.SupportCros && crosSupport.Value.IsCrosReceiverAndCrosMode(fittingSupport.Value.SessionId, programSlot))
            {
                return;
            }

            //Program data tab noise management
            Trimmer noiseSuppressionProgramTrimmer =
                NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "NoiseManagement", programSlot);
            // Noise management maps the value On to OnLabelKey and anything else to OffLabelKey.
            if (noiseSuppressionProgramTrimmer?.Value != null &&
                !noiseSuppressionProgramTrimmer.IsReadOnly)
            {
                // Only the label key goes through the variant lookup here; the description is one
                // of the shared On/Off keys.
                UIDataItem noiseManagementDataItem =
                    new UIDataItem
                    {
                        LabelKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value).GetVariantBasedNoiseSuppressionLabelKey(
                      "String.ClientReport.ProgramData", "NoiseManagement", "Label"),

                        Locale = input.Locale,
                        DescriptionKey = noiseSuppressionProgramTrimmer.Value == "On" ? OnLabelKey : OffLabelKey
                    };
                sideProgram.Items.Add(noiseManagementDataItem);
                ApplyTransferStatusEmphasisIfNeeded(noiseManagementDataItem, noiseSuppressionProgramTrimmer.Path);
            }

            // Simple and complex attenuation share one pattern: the value plus LabelSuffix is
            // passed as the suffix of the variant lookup. For example, V gives the suffix V.Label.
            Trimmer noiseSuppressionSimpleAttenuationTrimmer =
                NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "NoiseReductionAttenuationInSimple", programSlot);

            if (noiseSuppressionSimpleAttenuationTrimmer?.Value != null &&
                !noiseSuppressionSimpleAttenuationTrimmer.IsReadOnly)
            {
                UIDataItem noiseManagementSimpleItem =
                    new UIDataItem
                    {
                        LabelKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "NoiseManagementSimple", "Label"),

                        Locale = input.Locale,
                        DescriptionKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "NoiseManagementSimple",
                                noiseSuppressionSimpleAttenuationTrimmer.Value + LabelSuffix)
                    };
                sideProgram.Items.Add(noiseManagementSimpleItem);
                ApplyTransferStatusEmphasisIfNeeded(noiseManagementSimpleItem, noiseSuppressionSimpleAttenuationTrimmer.Path);
            }

            // The complex attenuation row mirrors the simple one under the name
            // NoiseManagementComplex.
            Trimmer noiseSuppressionComplexAttenuationTrimmer =
                NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "NoiseReductionAttenuationInComplex", programSlot);
            if (noiseSuppressionComplexAttenuationTrimmer?.Value != null &&
                !noiseSuppressionComplexAttenuationTrimmer.IsReadOnly)
            {
                UIDataItem noiseManagementComplexItem =
                    new UIDataItem
                    {
                        LabelKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "NoiseManagementComplex", "Label"),

                        Locale = input.Locale,
                        DescriptionKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "NoiseManagementComplex",
                                noiseSuppressionComplexAttenuationTrimmer.Value + LabelSuffix)
                    };
                sideProgram.Items.Add(noiseManagementComplexItem);
                ApplyTransferStatusEmphasisIfNeeded(noiseManagementComplexItem, noiseSuppressionComplexAttenuationTrimmer.Path);
            }

            // Program data tab Side specific Noise suppression Trimmers

            Trimmer noiseSuppressionDirectionalityTrimmer =
                NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "SideableBeamFormerPattern", programSlot, side: side);
            // Only this noise-suppression lookup is filtered by side, so the two sides can show
            // different directionality.
            if (noiseSuppressionDirectionalityTrimmer?.Value != null &&
                !noiseSuppressionDirectionalityTrimmer.IsReadOnly)
            {
                // The description uses the String.NoiseSuppression prefix and the
                // BeamFormerPattern name, not the client report prefix used by the label.
                UIDataItem noiseManagementDirectionalityItem =
                    new UIDataItem
                    {
                        LabelKey =
                            ((INoiseSuppressionSupport)noiseSuppressionSupport.Value).GetVariantBasedNoiseSuppressionLabelKey(
                            "String.ClientReport.ProgramData", "Directionality", "Label"),
                        Locale = input.Locale,
                        DescriptionKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.NoiseSuppression", "BeamFormerPattern",
                                noiseSuppressionDirectionalityTrimmer.Value + LabelSuffix)
                    };

                sideProgram.Items.Add(noiseManagementDirectionalityItem);
                // Emphasis is checked against a binaural Active path built for BeamFormerPattern
                // instead of the side trimmer's own path, so this row matches transfer results
                // recorded under that path.
                string fullPath = TrimmerPathHelper.CreateBinaural(SystemPart.Active, programSlot, "NoiseSuppression", "BeamFormerPattern");
                ApplyTransferStatusEmphasisIfNeeded(noiseManagementDirectionalityItem, fullPath);
            }

            Trimmer noiseSuppressionPatternTransitionTrimmer =
               NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "BeamFormerAndNoiseReductionTransition", programSlot);
            // Also requires more than one possible value; a transition trimmer offering a single
            // choice is not reported.
            if (noiseSuppressionPatternTransitionTrimmer?.Value != null &&
                !noiseSuppressionPatternTransitionTrimmer.IsReadOnly &&
                (noiseSuppressionPatternTransitionTrimmer.PossibleValues.Length > 1))
            {
                // When the selected generation is 7.0 or later, keyPart becomes FromGen7.Label.
                // keyPart also feeds the description: value V gives the suffix V.FromGen7.Label or
                // V.Label.
                string keyPart = selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)) ? "FromGen7.Label" : "Label";
                UIDataItem noiseManagementPatternTransitionItem =
                    new UIDataItem
                    {
                        LabelKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "Transition", keyPart),

                        Locale = input.Locale,
                        DescriptionKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "Transition",
                                noiseSuppressionPatternTransitionTrimmer.Value + "." + keyPart)
                    };

                sideProgram.Items.Add(noiseManagementPatternTransitionItem);
                ApplyTransferStatusEmphasisIfNeeded(noiseManagementPatternTransitionItem, noiseSuppressionPatternTransitionTrimmer.Path);
            }

            // Same shape as the attenuation rows, under the name OmniDirectionalityPatterns.
            Trimmer noiseSuppressionSpatialNoiseReductionTrimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "OmniDirectionalityPatterns", programSlot);
            if (noiseSuppressionSpatialNoiseReductionTrimmer?.Value != null &&
                !noiseSuppressionSpatialNoiseReductionTrimmer.IsReadOnly)
            {
                UIDataItem noiseManagementSpatialNoiseReductionItem =
                    new UIDataItem
                    {
                        LabelKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "OmniDirectionalityPatterns", "Label"),

                        Locale = input.Locale,
                        DescriptionKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "OmniDirectionalityPatterns",
                                noiseSuppressionSpatialNoiseReductionTrimmer.Value + LabelSuffix)
                    };

                sideProgram.Items.Add(noiseManagementSpatialNoiseReductionItem);
                ApplyTransferStatusEmphasisIfNeeded(noiseManagementSpatialNoiseReductionItem, noiseSuppressionSpatialNoiseReductionTrimmer.Path);
            }


            // Dynamic target loss compensation follows the attenuation pattern, with the value
            // plus LabelSuffix as the description suffix.
            Trimmer dynamicTargetLossCompensationTrimmer =
                NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "DynamicTargetLossCompensation", programSlot);
            if (dynamicTargetLossCompensationTrimmer?.Value != null &&
                !dynamicTargetLossCompensationTrimmer.IsReadOnly)
            {
                UIDataItem dTLCItem =
                    new UIDataItem
                    {
                        LabelKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "DynamicTargetLossCompensation", "Label"),

                        Locale = input.Locale,
                        DescriptionKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value).GetVariantBasedNoiseSuppressionLabelKey(
                                "String.ClientReport.ProgramData", "DynamicTargetLossCompensation", dynamicTargetLossCompensationTrimmer.Value + LabelSuffix)
                    };
                sideProgram.Items.Add(dTLCItem);
                ApplyTransferStatusEmphasisIfNeeded(dTLCItem, dynamicTargetLossCompensationTrimmer.Path);
            }

            Trimmer sensorFusedAutomaticsTrimmer =
                NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "SensorFusedAutomatics", programSlot);
            // The description skips the variant lookup. Value V gives String.Reports.V.Label, so a
            // value of On yields the same key as OnLabelKey.
            if (sensorFusedAutomaticsTrimmer?.Value != null && !sensorFusedAutomaticsTrimmer.IsReadOnly)
            {
                UIDataItem sensorFusedAutomaticsItem =
                    new UIDataItem
                    {
                        LabelKey = ((INoiseSuppressionSupport)noiseSuppressionSupport.Value)
                            .GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "SensorFusedAutomatics", "Label"),

                        Locale = input.Locale,
                        DescriptionKey = "String.Reports." + sensorFusedAutomaticsTrimmer.Value + LabelSuffix
                    };
                sideProgram.Items.Add(sensorFusedAutomaticsItem);
                ApplyTransferStatusEmphasisIfNeeded(sensorFusedAutomaticsItem, sensorFusedAutomaticsTrimmer.Path);
            }
        }

        /// <summary>
        /// Always adds the tinnitus sound row. Signal level and wearing-time rows are added only
        /// when tinnitus is on for this slot.
        /// </summary>
        private void CreateTinnitusData(ProgramSlot programSlot, StrictSide side, Trimmer[] trimmers, MatrixTrimmer[] matrixTrimmers, ClientReportProgram sideProgram)
        {
            // This default stays when tinnitus is off or no NoiseType trimmer exists for the slot.
            var descriptionKey = "String.ClientReport.ProgramData.TinnitusSound.Off.Label";
            bool isTinnitusToneEnabled = tinnitusSupport.Value.IsTinnitusOn(input.FittingSessionId, programSlot);

            // Unlike the automatics lookups, FirstOrDefault tolerates several matches and takes
            // the first; side is not matched here.
            Trimmer tinnitusSoundTypeTrimmer = trimmers.FirstOrDefault(t => t.Path.GetPart(TrimmerPathKey.ParameterGroup) == "Tinnitus"
                && t.Path.GetPart(TrimmerPathKey.TrimmerName) == "NoiseType"
                && t.Path.GetPart(TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName());

            // The sound type is shown only when both conditions hold. For example, a found trimmer
            // with tinnitus off still reports the Off key.
            if (isTinnitusToneEnabled && tinnitusSoundTypeTrimmer != null)
            {
                descriptionKey = "String.ClientReport.ProgramData.TinnitusSound." + tinnitusSoundTypeTrimmer.Value + LabelSuffix;
            }

            var tinnitusToneTrimmerValueItem = new UIDataItem
            {
                LabelKey = "String.ClientReport.ProgramData.TinnitusSound.Label",
                Locale = input.Locale,
                DescriptionKey = descriptionKey
            };

            sideProgram.Items.Add(tinnitusToneTrimmerValueItem);
            // The sound row is checked for emphasis even when it shows Off, as long as a NoiseType
            // trimmer was found.
            ApplyTransferStatusEmphasisIfNeeded(tinnitusToneTrimmerValueItem, tinnitusSoundTypeTrimmer?.Path);

            // The matrix lookups in this method match side and slot through IsMatchingTrimmerPath,
            // unlike the NoiseType lookup above.
            MatrixTrimmer tinnitusSignalLevelTrimmer = matrixTrimmers.FirstOrDefault(t => TrimmerPath.IsMatchingTrimmerPath(t.Path, side, programSlot, "Tinnitus", "OverallVolume"));

            if (isTinnitusToneEnabled)
            {
                if (tinnitusSignalLevelTrimmer?.Value != null)
                {
                    // Reads Value[0][0], so the matrix needs at least one cell. Math.Round with
                    // its default midpoint rule rounds to even (2.5 becomes 2, 3.5 becomes 4)
                    // before the int cast. This row gets no emphasis check.
                    string tinnitusLevel = string.Format(input.CurrentCulture,
                        stringResolver.Value.GetString("String.ClientReport.ProgramData.TinnitusSignalLevel.Format(Level)", input.Locale),
                        (int)Math.Round(tinnitusSignalLevelTrimmer.Value[0][0]));

                    var client = new UIDataItem
                    {
                        LabelKey = "String.ClientReport.ProgramData.TinnitusSignalLevel.Label",
                        Locale = input.Locale,
                        Description = tinnitusLevel
                    };

                    sideProgram.Items.Add(client);
                }

                // The default wearing-time row and the max-volume-control row below are each added
                // only when their trimmer has a value.
                MatrixTrimmer tinnitusMaxWearingTimeTrimmer = matrixTrimmers.FirstOrDefault(t => TrimmerPath.IsMatchingTrimmerPath(t.Path, side, programSlot, "Tinnitus", "MaxWearingTime"));

                if (tinnitusMaxWearingTimeTrimmer?.Value != null)
                {
                    // The int cast truncates, so 7.9 becomes 7 before GetMaxWearingTimeString
                    // formats it.
                    var tinnitusMaxWearingTimeValueItem = new UIDataItem
                    {
                        LabelKey = "String.ClientReport.ProgramData.MaxWearingTime.Default.Label",
                        Locale = input.Locale,
                        Description = GetMaxWearingTimeString((int)tinnitusMaxWearingTimeTrimmer.Value[0][0])
                    };

                    ApplyTransferStatusEmphasisIfNeeded(tinnitusMaxWearingTimeValueItem, tinnitusMaxWearingTimeTrimmer.Path);
                    sideProgram.Items.Add(tinnitusMaxWearingTimeValueItem);
                }

                MatrixTrimmer tinnitusMaxWearingTimeMaxVolumeControlTrimmer = matrixTrimmers.FirstOrDefault(t => TrimmerPath.IsMatchingTrimmerPath(t.Path, side, programSlot, "Tinnitus", "MaxWearingTimeMaxVC"));

                if (tinnitusMaxWearingTimeMaxVolumeControlTrimmer?.Value != null)
                {
                    var tinnitusMaxWearingTimeMaxVolumeControlValueItem = new UIDataItem
                    {
                        LabelKey = "String.ClientReport.ProgramData.MaxWearingTime.Max.Label",
                        Locale = input.Locale,
                        Description = GetMaxWearingTimeString((int)tinnitusMaxWearingTimeMaxVolumeControlTrimmer.Value[0][0])
                    };

                    ApplyTransferStatusEmphasisIfNeeded(tinnitusMaxWearingTimeMaxVolumeControlValueItem, tinnitusMaxWearingTimeMaxVolumeControlTrimmer.Path);
                    sideProgram.Items.Add(tinnitusMaxWearingTimeMaxVolumeControlValueItem);
                }
            }
        }

        /// <summary>
        /// Returns the no-limit text for 24 or more. Otherwise it fills the resolved template with
        /// the number in input.CurrentCulture; for example, 8 is formatted into the template as 8.
        /// </summary>
        private string GetMaxWearingTimeString(int time)
        {
            if (time >= 24)
            {
                return stringResolver.Value.GetString("String.ClientReport.ProgramData.MaxWearingTime.NoLimit", input.Locale);
            }
            return string.Format(input.CurrentCulture, stringResolver.Value.GetString("String.ClientReport.ProgramData.MaxWearingTime.Format(Level)", input.Locale), time);
        }

        /// <summary>
        /// Builds the gain grid: a header row of band names, one MPO row, then one gain row per
        /// level. Returns null unless both the MPO and the gain trimmer exist for this side and
        /// slot, and the report then has no gain grid.
        /// </summary>
        private ClientReportGridData InitializeGain(StrictSide side, ProgramSlot programSlot, MatrixTrimmer[] matrixTrimmers, MatrixTrimmer[] prescribedMatrixTrimmers, TrimmerBasedGridService gridService)
        {
            MatrixTrimmer mpot = GainTrimmerHelper.TryGetSideTrimmer(matrixTrimmers, side, programSlot, "MPO");
            // Used only when input.ShowMpoAsRelative is set; it is looked up in the prescribed set
            // fetched once per report.
            MatrixTrimmer prescribedMpoTrimmer = GainTrimmerHelper.TryGetSideTrimmer(prescribedMatrixTrimmers, side, programSlot, "MPO");
            MatrixTrimmer lag = GainTrimmerHelper.TryGetSideTrimmer(matrixTrimmers, side, programSlot, "Gain");

            if (mpot is not null && lag is not null)
            {
                var data = new ClientReportGridData
                {
                    // Headers
                    Headers = new HierarchicalUIData()
                };

                // Header band names come from the MPO grid's frequencies; each header key is
                // String.Common.Frequency plus the band name.
                var frequencyToBandMapper = FrequencyMapperFactory.CreateMapper(mpot.Grid.Frequencies.Length, mpot.Grid.FittingBandContext);
                data.Headers.Items.AddRange(mpot.Grid.Frequencies.Select(frequency =>
                    {
                        var frequencyName = frequencyToBandMapper.GetBandName(frequency);
                        return new UIDataItem { LabelKey = "String.Common.Frequency." + frequencyName, Locale = input.Locale };
                    }));

                // MPO
                bool[] enabledFrequencies = gridService.GetReadOnlyStateForCenterFrequencies(lag.Grid.BandFrequencies, programSlot);
                // enabledFrequencies is built from the gain grid's band frequencies but indexed by
                // the column index of both MPO and gain rows, so it must have at least as many
                // entries as each row has values.
                HierarchicalUIData mpoRow = new HierarchicalUIData { LabelKey = "String.FittingGrids.RowHeader.MPO", Locale = input.Locale };
                // Only the first MPO row is shown. With ShowMpoAsRelative set, each cell shows
                // GetRelativeMpo of the current and prescribed MPO at the same column, which
                // requires a prescribed MPO trimmer for this side and slot. Cells whose frequency
                // flag is false show the disabled-cell text.
                mpoRow.Items.AddRange(mpot.Value[0].Select((value, index) => new UIDataItem
                {
                    Label = CoerceCellValue(
                        GainTrimmerHelper.ToDisplayValue(
                            input.ShowMpoAsRelative
                                ? GainTrimmerHelper.GetRelativeMpo(value, prescribedMpoTrimmer!.Value[0][index])
                                : value,
                            "MPO",
                            input.Locale),
                        enabledFrequencies[index])
                }));

                data.Items.Add(mpoRow);

                // Gain
                string[] levelHeaders = GainGridHelper.RowHeaders(lag.Grid.Levels);

                // Row j takes header levelHeaders[j] and the values at storage index indexes[j],
                // so rows follow the helper's order rather than storage order, and both helpers
                // must agree on the row count.
                var indexes = GainGridHelper.GetOrderedLevelIndexes(lag.Grid.Levels).ToArray();

                for (int j = 0; j < levelHeaders.Length; j++)
                {
                    // The row label key is the level header appended to
                    // String.FittingGrids.RowHeader.
                    HierarchicalUIData row = new HierarchicalUIData { LabelKey = "String.FittingGrids.RowHeader." + levelHeaders[j], Locale = input.Locale };
                    row.Items.AddRange(lag.Value[indexes[j]].Select((value, index) => new UIDataItem
                    {
                        Label = CoerceCellValue(
                            GainTrimmerHelper.ToDisplayValue(
                                value,
                                "Gain",
                                input.Locale
                                ),
                        enabledFrequencies[index])
                    }));

                    data.Items.Add(row);
                }

                return data;
            }
            return null;
        }

        /// <summary>
        /// Builds the compression grid with one row per level, all sharing one row label. Returns
        /// null when this side and slot have no Compression trimmer.
        /// </summary>
        private ClientReportGridData InitializeCompressionRatio(StrictSide side, ProgramSlot programSlot, MatrixTrimmer[] matrixTrimmers, TrimmerBasedGridService gridService)
        {
            MatrixTrimmer compressionRatioTrimmer = GainTrimmerHelper.TryGetSideTrimmer(matrixTrimmers, side, programSlot, "Compression");

            if (compressionRatioTrimmer is not null)
            {
                var data = new ClientReportGridData
                {
                    // Headers
                    Headers = new HierarchicalUIData()
                };

                // Headers are built exactly as in InitializeGain, but from the compression grid's
                // own frequencies.
                var frequencyToBandMapper = FrequencyMapperFactory.CreateMapper(compressionRatioTrimmer.Grid.Frequencies.Length, compressionRatioTrimmer.Grid.FittingBandContext);
                data.Headers.Items.AddRange(compressionRatioTrimmer.Grid.Frequencies.Select(frequency =>
                    {
                        var frequencyName = frequencyToBandMapper.GetBandName(frequency);
                        return new UIDataItem { LabelKey = "String.Common.Frequency." + frequencyName, Locale = input.Locale };
                    }));

                // Compression ratio
                bool[] enabledFrequencies = gridService.GetReadOnlyStateForCenterFrequencies(compressionRatioTrimmer.Grid.BandFrequencies, programSlot);
                // Walks levels from the last index down, so with 3 levels the rows come out as
                // level 2, then 1, then 0.
                for (int j = compressionRatioTrimmer.Grid.Levels.Length - 1; j >= 0; j--)
                {
                    HierarchicalUIData row = new()
                    {
                        LabelKey = "String.ClientReport.CompressionRatio.Row.Label",
                        Locale = input.Locale,
                    };

                    // Each cell is formatted as a Compression display value and blanked when its
                    // frequency flag is false.
                    row.Items.AddRange(compressionRatioTrimmer.Value[j].Select((value, index) => new UIDataItem
                    {
                        Label = CoerceCellValue(GainTrimmerHelper.ToDisplayValue(
                            value, "Compression", input.Locale),
                            enabledFrequencies[index])
                    }));

                    data.Items.Add(row);
                }

                return data;
            }
            return null;
        }

        /// <summary>
        /// Adds the frequency-lowering on/off row and, when lowering is on, one detailed row per
        /// known trimmer. itemPostProcessAction, when given, receives each added item together with
        /// its trimmer path.
        /// </summary>
        protected void CreateFrequencyLoweringInformation(
            string sessionId,
            ProgramSlot programSlot,
            StrictSide side,
            HierarchicalUIData sideProgram,
            Trimmer[] trimmers,
            string locale,
            Action<UIDataItem, string> itemPostProcessAction = null)
        {
            // The on/off state comes from the helper per side and slot, not from a value in the
            // trimmers array.
            bool isFrequencyLoweringOn = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(sessionId, trimmerManager.Value, side: side, slot: programSlot);

            // The on/off row is tied to the prescribed FrequencyLoweringEnable path for this side
            // and slot, and this is the path the post-process action receives.
            string enablePath = TrimmerPath.Create(systemPart: SystemPart.Prescribed,
                side: side,
                programSlot: programSlot,
                unitName: "FrequencyLowering",
                trimmerName: "FrequencyLoweringEnable");

            var frequencyLoweringEnableItem = AddFrequencyLoweringDataItem(sideProgram, locale, isFrequencyLoweringOn);

            itemPostProcessAction?.Invoke(frequencyLoweringEnableItem, enablePath);

            // Detailed rows appear only when lowering is on; a name in
            // frequencyLoweringTrimmerLabels without a matching trimmer is skipped.
            if (isFrequencyLoweringOn)
            {
                List<Trimmer> frequencyLoweringTrimmers = GetFrequencyLoweringTrimmers(programSlot, side, trimmers);
                foreach (string trimmerName in frequencyLoweringTrimmerLabels.Keys)
                {
                    // FirstOrDefault takes the first match in array order, which can be a
                    // slot-less trimmer if it precedes the slot's own.
                    Trimmer trimmer = frequencyLoweringTrimmers.FirstOrDefault(t => t.Path.GetPart(TrimmerPathKey.TrimmerName) == trimmerName);

                    if (trimmer is null)
                    {
                        continue;
                    }

                    var dataItem = AddFrequencyLoweringDetailedDataItem(sideProgram, locale, trimmerName, trimmer.Value);

                    itemPostProcessAction?.Invoke(dataItem, trimmer.Path);
                }
            }
        }

        /// <summary>
        /// Adds the on/off row and returns it, so the caller can post-process it.
        /// </summary>
        protected UIDataItem AddFrequencyLoweringDataItem(HierarchicalUIData sideProgram, string locale, bool isFrequencyLoweringOn)
        {
            var data = new UIDataItem
            {
                LabelKey = "String.ClientReport.ProgramData.FrequencyLowering.Label",
                Locale = locale,
                DescriptionKey = isFrequencyLoweringOn ? OnLabelKey : OffLabelKey
            };

            sideProgram.Items.Add(data);

            return data;
        }

        protected UIDataItem AddFrequencyLoweringDetailedDataItem(HierarchicalUIData sideProgram, string locale, string trimmerName, string trimmerValue)
        {
            // Example: Weight with value 3 gives the description
            // String.ClientReport.ProgramData.FrequencyLowering.Weight.Value.3 and a label ending
            // in Weight.Label. A name missing from the dictionary throws KeyNotFoundException from
            // the indexer.
            string descriptionKey = string.Format(
                provider: CultureInfo.InvariantCulture,
                "{0}.Value.{1}",
                arg0: frequencyLoweringTrimmerLabels[trimmerName],
                arg1: trimmerValue);

            var data = new UIDataItem
            {
                LabelKey = frequencyLoweringTrimmerLabels[trimmerName] + LabelSuffix,
                Locale = locale,
                DescriptionKey = descriptionKey
            };

            sideProgram.Items.Add(data);

            return data;
        }

        /// <summary>
        /// Selects FrequencyLowering trimmers for this side whose slot part equals this slot or is
        /// null or empty, so slot-independent trimmers count for every slot. The side is compared
        /// by its ToString text.
        /// </summary>
        protected List<Trimmer> GetFrequencyLoweringTrimmers(ProgramSlot programSlot, StrictSide side, Trimmer[] trimmers)
        {
            return trimmers
             .Where(t =>
                 t.Path.GetPart(TrimmerPathKey.ParameterGroup) == "FrequencyLowering" &&
                 t.Path.GetPart(TrimmerPathKey.Side) == side.ToString() &&
                 (t.Path.GetPart(TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() ||
                     string.IsNullOrEmpty(t.Path.GetPart(TrimmerPathKey.ProgramSlot))
                 )
            ).ToList();
        }

        /// <summary>
        /// Emphasis rule: nothing happens without a result list or a path. Otherwise, on a
        /// transfer-settings report, an item whose path is absent from the list is emphasized. For
        /// example, with list {A}, an item with path B is emphasized and one with path A is not.
        /// </summary>
        private void ApplyTransferStatusEmphasisIfNeeded(UIDataItem item, string trimmerPath)
        {
            if (input.TransferSettingsResultTrimmerPaths == null)
            {
                return;
            }

            if (trimmerPath == null)
            {
                return;
            }

            var emphasisMatch = input.TransferSettingsResultTrimmerPaths.Contains(trimmerPath);
            // On a report that is not a transfer-settings report, no item is ever emphasized,
            // whatever the list holds.
            if (input.IsTransferSettingsReport && !emphasisMatch)
            {
                EmphasizeItem(item);
            }
        }

        /// <summary>
        /// Returns the disabled-cell text for frequencies whose flag is false and keeps the
        /// formatted value otherwise.
        /// </summary>
        private string CoerceCellValue(string originalValue, bool isEnabledFrequency)
        {
            if (!isEnabledFrequency)
            {
                return stringResolver.Value.GetString("String.Common.DisabledCell", input.Locale);
            }

            return originalValue;
        }

        /// <summary>
        /// Wraps both Label and Description in the resolved emphasis template, using string.Format
        /// without an explicit culture. Calling it twice on one item wraps the text twice.
        /// </summary>
        protected void EmphasizeItem(UIDataItem item)
        {
            item.Label = string.Format(stringResolver.Value.GetString("String.ClientReport.TransferSettingsEmphasis.Format(item)", input.Locale), item.Label);
            item.Description = string.Format(stringResolver.Value.GetString("String.ClientReport.TransferSettingsEmphasis.Format(item)", input.Locale), item.Description);
        }

        #endregion
    }
}
