/*
 * Builds the data behind a one-page fitting report. Initialize pulls client details, per-side
 * instrument data, RECD/REUG real-ear values, per-program settings, and Verifit and AutoFit
 * measurement summaries from the business-tier managers. It turns them into HierarchicalUIData,
 * UIDataItem and measurement collections, which the view reads through Left/Right property pairs.
 * One trimmer fetch per Initialize is shared by every instrument builder, and each builder picks
 * its values by path parts such as function, function group and program slot. Virtual flags and
 * builders let derived reports drop real-ear data, acoustics or the adaptation step, or change the
 * battery and noise-suppression rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// using Microsoft.Xaml.Behaviors.Core;

using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup;
using Galmeria.Phoenix.GenieViews.AutoFitReport;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.GenieViews.VerifitReport;
using Galmeria.Phoenix.GenieViews.Reports;
// using Galmeria.Phoenix.CommonUI.Support.Reports;

namespace Galmeria.Phoenix.GenieViews.FastDataViewReport
{
    using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ClientManager;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
    using Galmeria.Phoenix.CommonUI.Support.AutoFit;
    using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
    using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
    using Galmeria.Phoenix.GenieViews.AutoFitReport;
    using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFitPrintData; // the print data 215's IAutoFitManager hands out (202 holds an older one)
    using RealEarDataOrigin = Galmeria.Phoenix.BusinessLogic.RealEarDataOrigin; // the origin 200's ClientRECDData/ClientREUGData carry (174 holds another)

    [Export(new[] { typeof(FastDataViewReportViewModel) }, IsSingleton = false)]
    public class FastDataViewReportViewModel : ReportViewModelBase, IFastDataViewReportViewModel
    {
        // Path patterns for the plain (single-value) trimmers that the instrument, setup,
        // auto-phone and program builders read. Each pattern may expand to several concrete paths
        // through QueryTrimmerPaths in Initialize, and the resulting trimmer array is searched by
        // path part rather than by position, so the order here does not matter.
        private static readonly string[] TrimmerQueries = new[]
        {
            TrimmerPath.Create(SystemPart.Binaural, null, "LocalControl", "ProgramChangeOnOff"),
            TrimmerPath.Create(SystemPart.Binaural, null, "LocalControl", "VolumeControlOnOff"),
            TrimmerPath.Create(SystemPart.Binaural, null, "LocalControl", "MuteOnOff"),
            TrimmerPath.Create(SystemPart.Binaural, null, (Galmeria.Phoenix.BusinessLogic.ProgramSlot?)null, "AntiFeedback", "AntiFeedbackFMSwitch"),
            TrimmerPath.Create(SystemPart.Binaural, null, "AdaptationManager", "StartStep"),
            TrimmerPath.Create(SystemPart.Binaural, null, "DataLoggingAndLearning", null),
            TrimmerPath.CreateBinaural(SystemPart.Program, null, "NoiseSuppression", null),
            TrimmerPath.Create(SystemPart.Binaural, null, "AuxDetection", null),
            TrimmerPath.CreateBinaural(SystemPart.Program, "InputSourceGlobal", "GlobalPhoneProgramAttenuation"),
            TrimmerPath.CreateBinaural(SystemPart.Program, "Binaural", "BinauralBroadbandOnOff"),
            TrimmerPath.CreateBinaural(SystemPart.Program, null, "NoiseReduction", null),
            TrimmerPath.CreateBinaural(SystemPart.Program, null, "Tinnitus", "NoiseType"),
            TrimmerPath.CreateBinaural(SystemPart.Program, null, "BinauralProcessing", "BinauralNoiseManagement"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "FrequencyLowering", null)
        };

        // Path patterns for matrix trimmers, whose values are arrays of arrays rather than single
        // strings. They are queried separately in InitializePrograms and fetched with
        // GetMatrixTrimmers; only the VolumeControl ReserveGain entry is read back in this class,
        // through VolumeControlTrimmerHelper.
        private static readonly string[] MatrixTrimmerQueries = new[]
        {
            TrimmerPath.Create(SystemPart.Binaural, null, (Galmeria.Phoenix.BusinessLogic.ProgramSlot?)null, "Gain", "Gain"),
            TrimmerPath.Create(SystemPart.Binaural, null, (Galmeria.Phoenix.BusinessLogic.ProgramSlot?)null, "Gain", "MPO"),
            TrimmerPath.Create(SystemPart.Binaural, null, (Galmeria.Phoenix.BusinessLogic.ProgramSlot?)null, "Gain", "Compression"),
            TrimmerPath.Create(SystemPart.Binaural, null, (Galmeria.Phoenix.BusinessLogic.ProgramSlot?)null, "VolumeControl", "ReserveGain")
        };

        // Service dependencies are held as Lazy so that none is resolved until Initialize or a
        // builder first touches .Value. The trimmer, acoustics, sorting, temporary-session,
        // frequency-lowering and local-controls services go to the base class instead of being
        // stored here.
        private readonly Lazy<IOfficeClientManager> clientManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IOfficeSessionManager> sessionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;
        // Client details split into two columns for layout. The Right group gets the professional,
        // session date and client number, and the Left group gets name, birthday and age. Both
        // groups are replaced with fresh instances at the start of InitializeClientInformation.
        private readonly Sideable<HierarchicalUIData> clientInformationGrouped = new Sideable<HierarchicalUIData>();

        public HierarchicalUIData LeftClientInformationGroup => this.clientInformationGrouped.Left;

        public HierarchicalUIData RightClientInformationGroup => this.clientInformationGrouped.Right;

        // Full per-side instrument section, holding every group that InitializeInstrumentData
        // builds for that side. Sides without an instrument are never assigned and read as null
        // through LeftInstrument and RightInstrument.
        protected Sideable<HierarchicalUIData> Instruments { get; } = new Sideable<HierarchicalUIData>();

        public HierarchicalUIData LeftInstrument => this.Instruments.Left;

        public HierarchicalUIData RightInstrument => this.Instruments.Right;

        // Reduced per-side instrument section holding only serial number, firmware, optional
        // speaker module and battery. It shares the same UIDataItem objects with the full section
        // rather than copies.
        protected Sideable<HierarchicalUIData> InstrumentsBasicData { get; } = new Sideable<HierarchicalUIData>();

        public HierarchicalUIData LeftInstrumentBasicData => this.InstrumentsBasicData.Left;

        public HierarchicalUIData RightInstrumentBasicData => this.InstrumentsBasicData.Right;

        // Per-side acoustics group, assigned only when ShowAcoustics is true. When a speaker
        // module is present, it also carries the wire-length row.
        private readonly Sideable<HierarchicalUIData> acoustics = new Sideable<HierarchicalUIData>();

        public HierarchicalUIData RightInstrumentAcoustics => this.acoustics.Right;

        public HierarchicalUIData LeftInstrumentAcoustics => this.acoustics.Left;

        // Per-side button group produced by the base InitializeButtonSideData; left unassigned
        // when that method returns null.
        protected Sideable<HierarchicalUIData> Buttons { get; } = new Sideable<HierarchicalUIData>();

        public HierarchicalUIData RightInstrumentButtons => this.Buttons.Right;

        public HierarchicalUIData LeftInstrumentButtons => this.Buttons.Left;

        // Per-side instrument setup group built in InitializeInstrumentSetupData. Unlike the
        // optional groups, it is always assigned for every side that has an instrument, even if it
        // has no rows.
        private readonly Sideable<HierarchicalUIData> instrumentSetup = new Sideable<HierarchicalUIData>();

        public HierarchicalUIData RightInstrumentSetup => this.instrumentSetup.Right;

        public HierarchicalUIData LeftInstrumentSetup => this.instrumentSetup.Left;

        // Per-side auto-phone group, assigned only when an AutoPhoneProgram trimmer exists for
        // that side and has a value.
        private readonly Sideable<HierarchicalUIData> autoPhone = new Sideable<HierarchicalUIData>();

        public HierarchicalUIData RightInstrumentAutoPhone => this.autoPhone.Right;

        public HierarchicalUIData LeftInstrumentAutoPhone => this.autoPhone.Left;

        // Per-side RECD/REUG grid. It stays null for a side when ShowRealEarData is false, or when
        // neither RECD nor REUG needs to be shown for that side.
        private readonly Sideable<ClientReportGridData> realEarData = new Sideable<ClientReportGridData>();

        public ClientReportGridData LeftRealEarData => this.realEarData.Left;

        public ClientReportGridData RightRealEarData => this.realEarData.Right;

        // Unlike the other Sideable fields, both sides are created up front, because
        // InitializeClientInformation adds items to them directly without assigning the side
        // first.
        private readonly Sideable<UICollection<UIDataItem>> programHeaders = new Sideable<UICollection<UIDataItem>>
            {
                Left = new UICollection<UIDataItem>(),
                Right = new UICollection<UIDataItem>()
            };

        public IEnumerable<UIDataItem> LeftProgramHeaders => this.programHeaders.Left;

        public IEnumerable<UIDataItem> RightProgramHeaders => this.programHeaders.Right;

        // Virtual hooks for derived reports; this report supplies no audiogram section, so both
        // return null unless overridden.
        public virtual HierarchicalUIData RightInstrumentAudiogram => null;

        public virtual HierarchicalUIData LeftInstrumentAudiogram => null;

        // Display switches read by the view. ShowNumbers and ShowGraphs default to on and are
        // never changed here; ShowBcInclusionInfo is set at the end of Initialize.
        public bool ShowNumbers { get; set; } = true;

        public bool ShowGraphs { get; set; } = true;

        // True when the session does not use a bone-conduction audiogram, computed as the negation
        // of IsBCAudiogramUsed in Initialize.
        public bool ShowBcInclusionInfo { get; set; }

        // Holds at most one entry, the aided Verifit measurement, added the first time
        // InitializeMeasurementsVerifit runs.
        private readonly UICollection<VerifitReportMeasurement> measurementsVerifit = new UICollection<VerifitReportMeasurement>();

        public IEnumerable<VerifitReportMeasurement> MeasurementsVerifit => this.measurementsVerifit;

        // Holds at most one entry, the aided insertion-gain measurement, added only when at least
        // one side's insertion-gain print data has a Style.
        private readonly UICollection<AutoFitReportMeasurement> measurementsAutoFitInsertionGain = new UICollection<AutoFitReportMeasurement>();

        public IEnumerable<AutoFitReportMeasurement> MeasurementsAutoFitInsertionGain => this.measurementsAutoFitInsertionGain;

        // Holds at most one entry, the aided speechmapping measurement, added under the same Style
        // rule as the insertion-gain collection.
        private readonly UICollection<AutoFitReportMeasurement> measurementsAutoFitSpeechmapping = new UICollection<AutoFitReportMeasurement>();

        public IEnumerable<AutoFitReportMeasurement> MeasurementsAutoFitSpeechmapping => this.measurementsAutoFitSpeechmapping;

        // When false, Initialize skips fetching RECD/REUG data and passes empty Sideables instead,
        // and InitializeRealEarData returns at once.
        protected virtual bool ShowRealEarData => true;

        // When false, the adaptation start-step row is left out of the instrument setup group.
        protected virtual bool ShowAdaptationManagerStep => true;

        // When false, no acoustics group is built; the speaker-module wire-length row is also
        // skipped, because it is attached to that group.
        protected virtual bool ShowAcoustics => true;

        // Set from inside InitializeInstrumentSetupData, so it stays null when no side has an
        // instrument. It is rebuilt on every call of that method, but its label depends only on
        // the session's in-situ audiogram setting, not on the side.
        public UIDataItem AudiogramHeader { get; set; }

        // One FastDataViewReportPrograms per program slot index. Each entry holds a left and right
        // program assigned per side.
        private readonly UICollection<FastDataViewReportPrograms> programs = new UICollection<FastDataViewReportPrograms>();

        public IEnumerable<FastDataViewReportPrograms> Programs => this.programs;

        // Created lazily, so the same measurement object collects data for every side that has
        // Verifit results.
        private VerifitReportMeasurement aidedMeasurementVerifit;

        // Created on the first insertion-gain side with a Style; passed by ref to
        // InitializeAidedMeasurements so the field itself is updated.
        private AutoFitReportMeasurement aidedMeasurementAutoFitInsertionGain;

        // Created on the first speechmapping side with a Style, in the same way as the
        // insertion-gain measurement.
        private AutoFitReportMeasurement aidedMeasurementAutoFitSpeechmapping;




        // Receives all dependencies as Lazy wrappers and forwards seven of them to
        // ReportViewModelBase. No service is resolved and no data is loaded here; all work waits
        // for Initialize.
        [ImportingConstructor]
        public FastDataViewReportViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IOfficeClientManager> clientManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IOfficeSessionManager> sessionManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IProgramManager> programManager,
            Lazy<IFeedbackLimitManager> feedbackLimitManager,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IClfsManager> clfsManager,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
            : base(
                  viewModelSupport,
                  trimmerManager,
                  frequencyLoweringTrimmerHelper,
                  temporarySessionManager,
                  acousticsManager,
                  sortingService,
                  localControlsSupport)
        {
            // Keeps only the dependencies the base class does not take; TrimmerManager and
            // FrequencyLoweringTrimmerHelper are read later through base members.
            this.clientManager = clientManager;
            this.clinicalDataManager = clinicalDataManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.sessionManager = sessionManager;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.programManager = programManager;
            this.feedbackLimitManager = feedbackLimitManager;
            this.stringResolver = stringResolver;
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.programInfoProvider = programInfoProvider;
            this.tinnitusSupport = tinnitusSupport;
            this.clfsManager = clfsManager;
            this.autoFitManager = autoFitManager;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.featureToggles = featureToggles;
        }

        // Builds every report section in one pass. It takes shared data first (instrument
        // selection, trimmers, client age, real-ear data), then client information, then per-side
        // instrument and real-ear sections, and finally programs and the AutoFit and Verifit
        // measurements. The per-side loop must finish before the program and AutoFit steps only
        // where they read state set by it; the steps otherwise work on separate fields.
        public override void Initialize(object state, string locale)
        {
            // Runs first because FittingSessionId and the base-held managers used below come from
            // the base class.
            base.Initialize(state, locale);

            // Sideable of instrument keys for the session; the sides it reports drive the per-side
            // loop below.
            var instrumentKey = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.FittingSessionId);

            // Expands every pattern into concrete paths and flattens them. A null result from
            // QueryTrimmerPaths counts as no paths, so a pattern that matches nothing simply adds
            // nothing to the array.
            var trimmerPaths = TrimmerQueries.SelectMany(q => this.TrimmerManager.Value.QueryTrimmerPaths(this.FittingSessionId, q) ?? Enumerable.Empty<string>()).ToArray();
            // A single fetch shared by every builder below; the builders find their trimmers in
            // this array and never query the trimmer manager again.
            var trimmers = this.TrimmerManager.Value.GetTrimmers(this.FittingSessionId, trimmerPaths);

            // Age in months feeds both the age row in client information and the under-96-month
            // test in the real-ear grid.
            var clientBasicProfile = this.clinicalDataManager.Value.GetBasicPersonalProfile(this.FittingSessionId);
            var clientAgeInMonths = clientBasicProfile.AgeInMonths;

            // The second argument to GetClientREUGData is passed as true. With ShowRealEarData
            // off, neither call is made and empty Sideables stand in, since InitializeRealEarData
            // returns before reading them.
            var recdData = this.ShowRealEarData ? this.clinicalDataManager.Value.GetClientRECDData(this.FittingSessionId) : new Sideable<ClientRECDData>();
            var reugData = this.ShowRealEarData ? this.clinicalDataManager.Value.GetClientREUGData(this.FittingSessionId, true) : new Sideable<ClientREUGData>();

            // Runs once for both sides and fills the shared programHeaders collections before any
            // program is built.
            this.InitializeClientInformation(clientAgeInMonths, locale);

            // Only sides that have an instrument get instrument and real-ear sections; the other
            // side's Sideable slots stay null.
            foreach (var strictSide in instrumentKey.StrictSides())
            {
                this.InitializeInstrumentData(strictSide, instrumentKey.Value(strictSide), trimmers, locale);
                this.InitializeRealEarData(strictSide, clientAgeInMonths, recdData.Value(strictSide), reugData.Value(strictSide), locale);
            }

            // Uses the whole instrument-key Sideable, because each program needs both sides' slot
            // configurations together.
            this.InitializePrograms(instrumentKey, trimmers, locale);
            // The two AutoFit procedures are handled independently; either may add nothing if the
            // manager reports no print results for it.
            this.InitializeAutoFitInsertionGain(locale);
            this.InitializeAutoFitSpeechmapping(locale);

            // Verifit data comes from the CLFS manager and is independent of the AutoFit results
            // above.
            this.InitializeVerifit(locale);

            // Reads the session id through IProvideFittingSession on the fitting support rather
            // than FittingSessionId.
            this.ShowBcInclusionInfo = !this.clinicalDataManager.Value.IsBCAudiogramUsed(((IProvideFittingSession)this.fittingSupport.Value).SessionId);
        }

        // Builds the client-information block. Each row is a single UIDataItem added to up to
        // three places: the flat ClientInformation list, one side of programHeaders, and one
        // column of clientInformationGrouped. Missing client data gives empty descriptions rather
        // than errors.
        private void InitializeClientInformation(int clientAgeInMonths, string locale)
        {
            // Fresh groups on each call, so calling Initialize again does not pile up rows in the
            // grouped columns. programHeaders and ClientInformation's items are not cleared here.
            this.clientInformationGrouped.Left = new HierarchicalUIData();
            this.clientInformationGrouped.Right = new HierarchicalUIData();

            // A null client id skips both summary lookups; every row that depends on them then
            // falls back to an empty string.
            var clientId = this.fittingSupport.Value.ClientId;
            var clientSummary = clientId is not null ? this.clientManager.Value.LoadClientSummary(clientId) : null;
            var sessionSummary = clientId is not null ? this.sessionManager.Value.LoadClientSessionSummary(clientId) : null;
            // The active session id comes from the client's session summary and may be null even
            // when a client is loaded.
            var sessionId = sessionSummary?.ActiveSessionId;
            OfficeSessionSummary activeSession = null;
            if (sessionId is not null)
            {
                activeSession = this.sessionManager.Value.LoadSessionSummary(sessionId);
            }

            // Replaces the flat list for every call; it carries all six rows in display order.
            this.ClientInformation = new HierarchicalUIData
            {
                LabelKey = "String.FastDataViewReport.ClientInformation.Header",
                Locale = locale,
            };

            // A null user name becomes an empty description instead of a missing row.
            var hearingCareProfessional = new UIDataItem
            {
                LabelKey = "String.FastDataViewReport.ClientInformation.HearingCareProfessional.Label",
                Locale = locale,
                Description = (this.fittingSupport.Value.ActiveUserName ?? string.Empty)
            };

            // The professional and the session date head the right-side program headers; the
            // client number and name head the left side.
            this.ClientInformation.Items.Add(hearingCareProfessional);
            this.programHeaders.Right.Add(hearingCareProfessional);
            this.clientInformationGrouped.Right.Items.Add(hearingCareProfessional);

            // Without an active session, the report shows the current date as the session date.
            var sessionDate = activeSession?.CreationDate ?? DateTime.Now;
            var selectedSessionDate = new UIDataItem
                {
                    LabelKey = "String.FastDataViewReport.ClientInformation.SessionDate.Label",
                    Locale = locale,
                    Description = this.displayDateTimeProvider.Value.ToShortDateString(sessionDate, false),
                };
            this.ClientInformation.Items.Add(selectedSessionDate);
            this.programHeaders.Right.Add(selectedSessionDate);
            this.clientInformationGrouped.Right.Items.Add(selectedSessionDate);

            // Client number goes to the left program headers but to the right grouped column, so
            // the two layouts place it differently.
            var clientNumberItem = new UIDataItem
                {
                    LabelKey = "String.FastDataViewReport.ClientInformation.ClientNumber.Label",
                    Locale = locale,
                    Description = clientSummary?.ClientNumber ?? string.Empty
                };
            this.ClientInformation.Items.Add(clientNumberItem);
            this.programHeaders.Left.Add(clientNumberItem);
            this.clientInformationGrouped.Right.Items.Add(clientNumberItem);

            // Stays empty when no client summary is loaded, so the name row is still present but
            // blank.
            var clientName = string.Empty;
            if (clientSummary is not null)
            {
                // The resource supplies the layout for the two arguments, first name then last
                // name, so locales can reorder them.
                var formatString = this.stringResolver.Value.GetString("String.FastDataViewReport.ClientInformation.ClientName.Format(FirstName.LastName)", locale);
                clientName = string.Format(this.CurrentCulture, formatString, clientSummary.FirstName, clientSummary.LastName);
            }

            var clientNameItem = new UIDataItem
            {
                LabelKey = "String.FastDataViewReport.ClientInformation.ClientName.Label",
                Locale = locale,
                Description = clientName
            };
            this.ClientInformation.Items.Add(clientNameItem);
            this.programHeaders.Left.Add(clientNameItem);
            this.clientInformationGrouped.Left.Items.Add(clientNameItem);

            // An absent summary and a birth date equal to DateConstants.Unspecified both give a
            // blank birthday. The birthday row is added only to the flat list and the left column,
            // not to program headers.
            var clientBirthdayItem = new UIDataItem
            {
                LabelKey = "String.FastDataViewReport.ClientInformation.Birthday.Label",
                Locale = locale,
                Description = clientSummary == null || clientSummary.BirthDate.Equals(DateConstants.Unspecified)
                    ? string.Empty
                    : this.displayDateTimeProvider.Value.ToShortDateString(clientSummary.BirthDate, false),
            };
            this.ClientInformation.Items.Add(clientBirthdayItem);
            this.clientInformationGrouped.Left.Items.Add(clientBirthdayItem);

            // Age text comes from the age-group definition for the given month count, not from the
            // birth date.
            var clientAgeItem = new UIDataItem
            {
                LabelKey = "String.FastDataViewReport.ClientInformation.Age.Label",
                Locale = locale,
                Description = PersonalProfileAgeGroupDefinition.GetLocalizedClientAgeName(clientAgeInMonths, locale)
            };
            this.ClientInformation.Items.Add(clientAgeItem);
            this.clientInformationGrouped.Left.Items.Add(clientAgeItem);
        }

        // Builds one side's instrument sections. Serial, firmware, optional speaker module and
        // battery rows go into both the full and basic groups. Acoustics, buttons, setup and
        // auto-phone groups go only into the full group and into their own Sideable fields. Both
        // groups are assigned to the side at the end, so the view sees a complete group or none.
        private void InitializeInstrumentData(StrictSide strictSide, InstrumentKey instrumentKey, Trimmer[] trimmers, string locale)
        {
            // One name helper serves both the instrument label and the battery row, which is built
            // from part of the instrument name.
            var instrumentNameHelper = new InstrumentNameHelper(this.stringResolver);

            // The boolean flags choose which parts of the localized instrument name appear; the
            // same text labels both the full and basic groups.
            var instrumentName = instrumentNameHelper.GetLocalizedInstrumentName(instrumentKey, locale, false, true, false, true, true, false);

            var instrument = new HierarchicalUIData
            {
                Label = instrumentName,
                Locale = locale
            };

            var instrumentDataBasic = new HierarchicalUIData
            {
                Label = instrumentName,
                Locale = locale
            };

            // A null or empty serial number shows a "not present" resource string; otherwise
            // selection support formats the serial for display.
            var serialItem = new UIDataItem
            {
                LabelKey = "String.FastDataViewReport.InstrumentData.SerialNumber.Label",
                Locale = locale,
                Description = !string.IsNullOrEmpty(instrumentKey.SerialNumber) ? this.selectionSupport.Value.SerialNumberForDisplay(instrumentKey.SerialNumber) : this.stringResolver.Value.GetString("String.Common.SerialNumber.NotPresent", locale)
            };
            instrument.Items.Add(serialItem);
            instrumentDataBasic.Items.Add(serialItem);

            // Only a null firmware revision triggers the "not present" text; an empty string is
            // shown as it is.
            var firmwareItem = new UIDataItem
            {
                LabelKey = "String.FastDataViewReport.InstrumentData.FirmwareVersion.Label",
                Locale = locale,
                Description = instrumentKey.SoftwareRevision ?? this.stringResolver.Value.GetString("String.Common.FirmwareVersion.NotPresent", locale)
            };
            instrument.Items.Add(firmwareItem);
            instrumentDataBasic.Items.Add(firmwareItem);

            // The speaker-module data decides two optional rows here: its serial number and,
            // inside acoustics, its wire length.
            var smartSpeakerModuleData = instrumentKey.SmartSpeakerModuleData;
            if (smartSpeakerModuleData is not null)
            {
                var smartSpeakerModule = new UIDataItem
                {
                    LabelKey = "String.FastDataViewReport.InstrumentData.SmartSpeakerModule.SerialNumber.Label",
                    Locale = locale,
                    Description = !string.IsNullOrEmpty(smartSpeakerModuleData.SerialNumber) ? smartSpeakerModuleData.SerialNumber : this.stringResolver.Value.GetString("String.Common.SmartSpeakerModule.SerialNumber.NotPresent", locale)
                };
                instrument.Items.Add(smartSpeakerModule);
                instrumentDataBasic.Items.Add(smartSpeakerModule);
            }

            // Virtual, so a derived report can change how battery size is shown; the same item is
            // shared by both groups.
            var batteryItem = this.CreateBatteryData(locale, instrumentKey, instrumentNameHelper);
            instrument.Items.Add(batteryItem);
            instrumentDataBasic.Items.Add(batteryItem);

            // Acoustic options are looked up by instrument id, and the custom-instrument flag
            // changes how the base GetAcousticsData builds the group.
            if (this.ShowAcoustics)
            {
                var options = this.GetAcousticOptions(instrumentKey.InstrumentId);
                var acousticsHierarchicalData = this.GetAcousticsData(options, instrumentKey, InstrumentFeatures.IsCustom(instrumentKey.InstrumentId), locale);

                // Wire length is added after GetAcousticsData returns, so it appears as the last
                // row of the acoustics group.
                if (smartSpeakerModuleData is not null)
                {
                    var wireLengthItem = new UIDataItem
                    {
                        LabelKey = "String.FastDataViewReport.InstrumentData.SmartSpeakerModule.WireLength.Label",
                        Locale = locale,
                        Description = smartSpeakerModuleData.WireLength.ToFriendlyString(this.stringResolver.Value.GetString("String.Common.SmartSpeakerModule.WireLength.NotPresent", locale))
                    };
                    acousticsHierarchicalData.Items.Add(wireLengthItem);
                }

                instrument.Items.Add(acousticsHierarchicalData);

                // Assign places the group on the given side of the Sideable, so each side's
                // acoustics are kept apart.
                this.acoustics.Assign(strictSide, acousticsHierarchicalData);
            }

            // The base builder may return null, in which case the instrument has no buttons
            // section at all.
            var buttonSideData = this.InitializeButtonSideData(trimmers, instrumentKey, strictSide, locale);
            if (buttonSideData is not null)
            {
                instrument.Items.Add(buttonSideData);
                this.Buttons.Assign(strictSide, buttonSideData);
            }

            // Adds the setup group to the full instrument group and also sets AudiogramHeader as a
            // side effect.
            this.InitializeInstrumentSetupData(strictSide, instrumentKey, trimmers, instrument, locale);

            this.InitializeAutoPhoneData(strictSide, trimmers, instrument, locale);

            // Demo instruments get a badge style key on both groups so either layout marks them.
            if (instrumentKey.IsDemoFlexInstrument)
            {
                instrument.GraphicKey = "Style.Control.DemoManager.Badge.Label";
                instrumentDataBasic.GraphicKey = "Style.Control.DemoManager.Badge.Label";
            }

            // Assigned last, after every nested group has been added.
            this.Instruments.Assign(strictSide, instrument);
            this.InstrumentsBasicData.Assign(strictSide, instrumentDataBasic);
        }

        // Builds the setup group for one side. Its rows are adaptation start step, telecoil,
        // feedback-limit source and binaural broadband, and every row except feedback limits is
        // optional. The group is always added and stored, even when only the feedback-limit row is
        // present.
        private void InitializeInstrumentSetupData(StrictSide strictSide, InstrumentKey instrumentKey, Trimmer[] trimmers, HierarchicalUIData instrument, string locale)
        {
            var instrumentSetupData = new HierarchicalUIData
            {
                LabelKey = "String.FastDataViewReport.InstrumentData.InstrumentSetup.Header",
                Locale = locale
            };

            // The step number is the 1-based position of the current value in the trimmer's
            // possible values. With possible values [a, b, c] and value b, IndexOf gives 1, so the
            // report shows 2. A value not in the list gives IndexOf -1 and so shows 0.
            if (this.ShowAdaptationManagerStep)
            {
                var adaptationStepTrimmer = AdaptationManagerTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, "StartStep");
                if (adaptationStepTrimmer is not null)
                {
                    var adaptationStep = adaptationStepTrimmer.PossibleValues.ToList().IndexOf(adaptationStepTrimmer.Value) + 1;
                    instrumentSetupData.Items.Add(new UIDataItem
                        {
                            LabelKey = "String.FastDataViewReport.InstrumentData.AdaptationStep.Label",
                            Locale = locale,
                            Description = adaptationStep
                        });
                }
            }

            // The telecoil row only ever says Yes; instruments without a telecoil get no row
            // instead of a No.
            if (InstrumentFeatures.HasTelecoil(instrumentKey))
            {
                instrumentSetupData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.FastDataViewReport.InstrumentData.Telecoil.Label",
                    Locale = locale,
                    DescriptionKey = "String.FastDataViewReport.Yes.Label",
                });
            }

            // The feedback-limit source is always read from program slot Two for this side. Its
            // enum name becomes the last segment of the description resource key.
            var feedbackLimitSource = this.feedbackLimitManager.Value.GetSource(this.FittingSessionId, strictSide, ProgramSlot.Two);

            instrumentSetupData.Items.Add(new UIDataItem
            {
                LabelKey = "String.FastDataViewReport.InstrumentData.FeedbackLimits.Label",
                Locale = locale,
                DescriptionKey = "String.FastDataViewReport.InstrumentData.FeedbackLimits." + feedbackLimitSource.ToString()
            });

            // Matched by function name alone, not by side. SingleOrDefault throws if more than one
            // fetched trimmer has this function, so the query list must yield at most one such
            // path.
            var binauralBroadbandsTrimmer = trimmers.SingleOrDefault(trimmer => TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Function) == "BinauralBroadbandOnOff");
            // Only the exact value "Enable" counts as On; any other non-null value shows Off.
            if (binauralBroadbandsTrimmer?.Value is not null)
            {
                instrumentSetupData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.FastDataViewReport.InstrumentData.BinauralBroadband.Label",
                    Locale = locale,
                    DescriptionKey = binauralBroadbandsTrimmer.Value == "Enable" ? "String.Reports.On.Label" : "String.Reports.Off.Label"
                });
            }

            instrument.Items.Add(instrumentSetupData);

            // Stores the group per side so the separate Left/RightInstrumentSetup properties can
            // bind to it.
            if (strictSide == StrictSide.Left)
            {
                this.instrumentSetup.Left = instrumentSetupData;
            }
            else
            {
                this.instrumentSetup.Right = instrumentSetupData;
            }

            // Chooses the in-situ or standard audiogram header from a session-wide setting, so the
            // result is the same for either side.
            this.AudiogramHeader = new UIDataItem
            {
                LabelKey = this.clinicalDataManager.Value.GetUseInSituAudiogramSetting(((IProvideFittingSession)this.fittingSupport.Value).SessionId)
                    ? "String.FastDataViewReport.Audiogram.InSituHeader"
                    : "String.FastDataViewReport.Audiogram.Header",
                Locale = locale
            };
        }

        // Adds an auto-phone group only when this side has an AutoPhoneProgram value. The first
        // row always shows that value. When the value is anything other than "Off", up to two more
        // rows follow: which program auto-phone is based on, and the phone-program reduction.
        private void InitializeAutoPhoneData(StrictSide strictSide, Trimmer[] trimmers, HierarchicalUIData instrument, string locale)
        {
            var autoPhoneTrimmer = AuxDetectionTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, "AutoPhoneProgram");
            if (autoPhoneTrimmer?.Value is not null)
            {
                var autoPhoneData = new HierarchicalUIData
                {
                    LabelKey = "String.FastDataViewReport.InstrumentData.AutoPhone.Header",
                    Locale = locale
                };

                // Any value other than the exact string "Off" counts as on, including values the
                // resource keys may not cover.
                var isOn = autoPhoneTrimmer.Value != "Off";

                autoPhoneData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.FastDataViewReport.InstrumentData.AutoPhone.Label",
                    Locale = locale,
                    DescriptionKey = "String.FastDataViewReport.InstrumentData.AutoPhone." + autoPhoneTrimmer.Value
                });

                // When off, the group holds only the status row, and the based-on and reduction
                // rows are skipped.
                if (isOn)
                {
                    // The based-on row is added only when that trimmer exists for the side and has
                    // a value.
                    var basedOnTrimmerValue = AuxDetectionTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, "AssignAutoPhoneProgram")?.Value;
                    if (basedOnTrimmerValue is not null)
                    {
                        autoPhoneData.Items.Add(new UIDataItem
                        {
                            LabelKey = "String.FastDataViewReport.InstrumentData.AutoPhoneBasedOn.Label",
                            Locale = locale,
                            DescriptionKey = "String.AutoPhoneAccessories.AssignAutoPhoneProgram." + basedOnTrimmerValue
                        });
                    }

                    // The reduction trimmer is matched by function name only, so both sides read
                    // the same trimmer. If none is found, the value is null and concatenation
                    // leaves an empty segment between the two dots of the key.
                    var reductionTrimmer = trimmers.SingleOrDefault(trimmer => TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Function) == "GlobalPhoneProgramAttenuation");
                    var reductionValue = reductionTrimmer?.Value;
                    autoPhoneData.Items.Add(new UIDataItem
                    {
                        LabelKey = "String.FastDataViewReport.InstrumentData.AutoPhoneReduction.Label",
                        Locale = locale,
                        DescriptionKey = "String.FastDataViewReport.InstrumentData.AutoPhoneReduction." + reductionValue + ".Label"
                    });
                }

                // The group joins the full instrument group and its own side slot only when the
                // auto-phone trimmer had a value; otherwise neither is touched.
                instrument.Items.Add(autoPhoneData);

                if (strictSide == StrictSide.Left)
                {
                    this.autoPhone.Left = autoPhoneData;
                }
                else
                {
                    this.autoPhone.Right = autoPhoneData;
                }
            }
        }

        // Builds one side's RECD/REUG grid with one header row and two value rows, all aligned to
        // AudiologicalConstants.Frequencies. A row holds numbers only when its data is needed;
        // otherwise each cell is an empty string, so the grid keeps its shape.
        private void InitializeRealEarData(StrictSide side, int clientAgeInMonths, ClientRECDData recdData, ClientREUGData reugData, string locale)
        {
            if (!this.ShowRealEarData)
            {
                return;
            }

            // The threshold is 96 months. For example, a client aged 60 months is below it and
            // both rows are filled; a client aged 120 months is not.
            var isUnderFiveAudiometricAge = clientAgeInMonths < 96;

            // Past the age threshold, each row is filled only if its own data origin is Measured.
            // A 120-month client with measured RECD and predicted REUG gets a filled RECD row and
            // a blank REUG row.
            var needsUnderFiveData = isUnderFiveAudiometricAge || recdData.SelectedDataOrigin == RealEarDataOrigin.Measured;
            var needsDefaultData = isUnderFiveAudiometricAge || reugData.SelectedDataOrigin == RealEarDataOrigin.Measured;

            // With neither row needed, no grid is assigned and the side's RealEarData stays null.
            if (!needsUnderFiveData && !needsDefaultData)
            {
                return;
            }

            // The header names both data origins, inserted into a localized format as the RECD
            // origin then the REUG origin.
            var reportGridData = new ClientReportGridData();
            reportGridData.Label = string.Format(
                this.CurrentCulture,
                this.stringResolver.Value.GetString("String.ClientReport.RecdReug.Header.Format(RecdOrigin.ReugOrigin)", locale),
                this.stringResolver.Value.GetString("String.ClientReport.RecdReug.DataOrigin." + recdData.SelectedDataOrigin.ToString(), locale),
                this.stringResolver.Value.GetString("String.ClientReport.RecdReug.DataOrigin." + reugData.SelectedDataOrigin.ToString(), locale));

            reportGridData.Headers = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.RecdReug.Frequency.Header",
                Locale = locale
            };

            // Header cells come from the fixed frequency list and use the integer frequency in the
            // resource key. For example, 1000 Hz uses the key suffix "1000".
            reportGridData.Headers.Items.AddRange(AudiologicalConstants.Frequencies.Select(frequency =>
                new UIDataItem { LabelKey = "String.Common.Frequency." + ((int)frequency).ToString(), Locale = locale }));

            var recdGridData = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.RecdReug.Recd.Header",
                Locale = locale
            };

            // Keys are integer frequencies, so spectrum points are matched to header columns by
            // value, not by index. A spectrum frequency missing from the fixed list is dropped,
            // and a list frequency missing from the spectrum shows blank.
            var recdDictionary = new Dictionary<int, string>();
            if (needsUnderFiveData)
            {
                // The row uses measured data when Measured is the selected origin, and predicted
                // data in every other case.
                var recdSpectrum = recdData.SelectedDataOrigin == RealEarDataOrigin.Measured
                    ? recdData.Measured.Data
                    : recdData.Predicted.Data;
                for (int i = 0; i < recdSpectrum.Frequencies.Length; i++)
                {
                    // Values are cut to whole numbers by the int cast, not rounded: 12.7 shows as
                    // 12 and -3.4 as -3.
                    recdDictionary[(int)recdSpectrum.Frequencies[i]] = ((int)recdSpectrum.Values[i]).ToString(this.CurrentCulture);
                }
            }
            // One cell per frequency in the fixed list, in list order, so the RECD row lines up
            // with the header row.
            recdGridData.Items.AddRange(AudiologicalConstants.Frequencies.Select(
                frequency => new UIDataItem
                {
                    Label = recdDictionary.ContainsKey((int)frequency) ? recdDictionary[(int)frequency] : string.Empty,
                    Locale = locale
                }));
            reportGridData.Items.Add(recdGridData);

            var reugGridData = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.RecdReug.Reug.Header",
                Locale = locale
            };
            // Filled by the same method as the RECD row, from the REUG spectrum's selected origin.
            var reugDictionary = new Dictionary<int, string>();
            if (needsDefaultData)
            {
                var reugSpectrum = reugData.SelectedDataOrigin == RealEarDataOrigin.Measured
                    ? reugData.Measured.Data
                    : reugData.Predicted.Data;
                for (int i = 0; i < reugSpectrum.Frequencies.Length; i++)
                {
                    reugDictionary[(int)reugSpectrum.Frequencies[i]] = ((int)reugSpectrum.Values[i]).ToString(this.CurrentCulture);
                }
            }

            // One cell per frequency in the fixed list, in list order, matching the header and
            // RECD rows.
            reugGridData.Items.AddRange(AudiologicalConstants.Frequencies.Select(
                frequency => new UIDataItem
                {
                    Label = reugDictionary.ContainsKey((int)frequency) ? reugDictionary[(int)frequency] : string.Empty,
                    Locale = locale
                }));
            reportGridData.Items.Add(reugGridData);

            // Assigned only after all three rows are built.
            this.realEarData.Assign(side, reportGridData);
        }

        // Builds one FastDataViewReportPrograms per slot index up to the longer of the two sides'
        // program lists. Matrix trimmers are fetched here, once, and shared with every program.
        private void InitializePrograms(
            Sideable<InstrumentKey> instrumentKey,
            Trimmer[] trimmers,
            string locale)
        {
            // Unlike the plain trimmer query in Initialize, a null result from QueryTrimmerPaths
            // is not replaced with an empty sequence here.
            var matrixTrimmerPaths = MatrixTrimmerQueries.SelectMany(q => this.TrimmerManager.Value.QueryTrimmerPaths(this.FittingSessionId, q)).ToArray();
            var matrixTrimmers = this.TrimmerManager.Value.GetMatrixTrimmers(this.FittingSessionId, matrixTrimmerPaths);
            var instrumentsPrograms = this.programManager.Value.GetCurrentConfiguration(this.FittingSessionId);
            // A side without a configuration counts as having no programs, so the other side alone
            // sets the program count.
            var leftPrograms = instrumentsPrograms.Left?.Programs ?? Array.Empty<SlotConfiguration>();
            var rightPrograms = instrumentsPrograms.Right?.Programs ?? Array.Empty<SlotConfiguration>();
            var isTinnitusSupported = this.tinnitusSupport.Value.IsTinnitusSupported(this.FittingSessionId);
            // For example, 4 programs on the left and 3 on the right give 4 entries, and in the
            // fourth the right slot configuration is null.
            var programCount = Math.Max(leftPrograms.Length, rightPrograms.Length);
            for (var i = 0; i < programCount; i++)
            {
                // Pairs the two sides' configurations at the same index; a side past the end of
                // its list gets null.
                var slotConfiguration = new Sideable<SlotConfiguration>
                {
                    Left = leftPrograms.Length > i ? leftPrograms[i] : null,
                    Right = rightPrograms.Length > i ? rightPrograms[i] : null
                };

                // The loop index becomes the program slot through ToProgramSlot, so the first list
                // entry maps to the first slot.
                var program = this.CreateProgram(i.ToProgramSlot(), slotConfiguration, instrumentKey, trimmers, matrixTrimmers, isTinnitusSupported, locale);
                this.programs.Add(program);
            }
        }

        // Builds the left and right program entries for one slot. For each side that StrictSides
        // yields, it creates a labelled program with a print-graph view name. It then adds rows
        // for feedback manager, reserve gain, automatics, noise suppression, tinnitus and
        // frequency lowering, each only where the data or feature allows, and assigns the program
        // to that side.
        private FastDataViewReportPrograms CreateProgram(ProgramSlot programSlot, Sideable<SlotConfiguration> slotConfiguration, Sideable<InstrumentKey> instrumentKey, Trimmer[] trimmers, MatrixTrimmer[] matrixTrimmers, bool isTinnitusSupported, string locale)
        {
            var programs = new FastDataViewReportPrograms();

            // Sides are taken from the slot configuration pair, not from the instrument keys; each
            // side yielded here must have a configuration, since its ProgramValue is read
            // directly.
            foreach (var strictSide in slotConfiguration.StrictSides())
            {
                // The header string is built from the slot plus the side's program and rationale
                // values. The graph view name ties this program to its "PrintGraphs" chart for the
                // same side and slot.
                var program = new FastDataViewReportProgram
                {
                    Label = this.programInfoProvider.Value.GetProgramHeaderDisplayString(null, programSlot, slotConfiguration.Value(strictSide).ProgramValue, slotConfiguration.Value(strictSide).RationaleValue, locale),
                    GraphViewName = new GraphName("PrintGraphs", strictSide, programSlot).View
                };

                // No trimmer, or a null value, shows Off; otherwise the value becomes part of the
                // DFC description key.
                var feedbackManagerTrimmerValue = FeedbackManagerTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, programSlot)?.Value;
                program.Items.Add(new UIDataItem
                {
                    LabelKey = "String.FastDataViewReport.ProgramData.DFC.Label",
                    Locale = locale,
                    DescriptionKey = feedbackManagerTrimmerValue is not null
                        ? "String.FastDataViewReport.ProgramData.DFC." + feedbackManagerTrimmerValue + ".Label"
                        : "String.Reports.Off.Label"
                });

                // Reserve gain is shown only for instruments with a volume control, and only when
                // the matrix trimmer has at least one row with at least one cell; the first cell
                // is used.
                if (InstrumentFeatures.HasVolumeControl(instrumentKey.Value(strictSide)))
                {
                    var volumeControlTrimmer = VolumeControlTrimmerHelper.TryGetSideTrimmer(matrixTrimmers, strictSide, programSlot, "ReserveGain");
                    if (volumeControlTrimmer is not null && volumeControlTrimmer.Value is not null && volumeControlTrimmer.Value.Length > 0 && volumeControlTrimmer.Value[0].Length > 0)
                    {
                        var formatString = this.stringResolver.Value.GetString("String.ReserveGain.Format(Value)", locale);
                        // The value is formatted with the report's culture into a localized
                        // template such as a dB suffix.
                        var reserveGain = string.Format(this.CurrentCulture, formatString, volumeControlTrimmer.Value[0][0]);
                        program.Items.Add(new UIDataItem
                        {
                            LabelKey = "String.FastDataViewReport.ProgramData.ReserveGain.Label",
                            Locale = locale,
                            Description = reserveGain
                        });
                    }
                }

                // Static helper; its lookups use the program slot but not the side, so both sides
                // get the same automatics rows.
                CreateAutomaticsData(programSlot, trimmers, program, locale);
                this.CreateNoiseSuppressionData(programSlot, trimmers, program, locale);

                // Tinnitus support is checked once per report. The On/Off state is then read per
                // slot, not per side.
                if (isTinnitusSupported)
                {
                    program.Items.Add(new UIDataItem
                    {
                        LabelKey = "String.FastDataViewReport.ProgramData.TinnitusSound.Label",
                        Locale = locale,
                        DescriptionKey = this.tinnitusSupport.Value.IsTinnitusOn(this.FittingSessionId, programSlot) ? "String.Reports.On.Label" : "String.Reports.Off.Label"
                    });
                }

                // Frequency-lowering rows are added only when the base helper reports support for
                // this session.
                if (this.FrequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringSupported(this.FittingSessionId, this.TrimmerManager.Value))
                {
                    this.CreateFrequencyLoweringInformation(this.FittingSessionId, programSlot, strictSide, program, trimmers, locale);
                }

                // Only sides that reach this point are assigned; the other side of the pair stays
                // unset.
                programs.Assign(strictSide, program);
            }

            return programs;
        }

        // Adds up to three automatics rows: transient noise, spatial (binaural) noise reduction
        // and silencer. Each is found by program slot locator name, function and function group.
        // SingleOrDefault throws if two fetched trimmers match the same three parts.
        private static void CreateAutomaticsData(ProgramSlot programSlot, Trimmer[] trimmers, FastDataViewReportProgram sideProgram, string locale)
        {
            // The transient-noise row uses the trimmer value directly as the final segment of its
            // description key.
            var trimmer = trimmers.SingleOrDefault(trimmer =>
                   TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName()
                   && TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Function) == "TransientNoiseReductionBinaural"
                   && TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.FunctionGroup) == "NoiseReduction");
            if (trimmer?.Value is not null)
            {
                sideProgram.Items.Add(new UIDataItem
                    {
                        LabelKey = "String.FastDataViewReport.InstrumentData.TransientNoiseManagement.Label",
                        Locale = locale,
                        DescriptionKey = "String.FastDataViewReport.InstrumentData.TransientNoiseManagement." + trimmer.Value
                    });
            }

            // Only the exact value "Enable" counts as On for spatial noise reduction.
            trimmer = trimmers.SingleOrDefault(trimmer =>
                   TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName()
                   && TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Function) == "BinauralNoiseManagement"
                   && TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.FunctionGroup) == "BinauralProcessing");
            if (trimmer?.Value is not null)
            {
                sideProgram.Items.Add(new UIDataItem
                    {
                        LabelKey = "String.FastDataViewReport.InstrumentData.SpatialNoiseReduction.Label",
                        Locale = locale,
                        DescriptionKey = trimmer.Value == "Enable" ? "String.Reports.On.Label" : "String.Reports.Off.Label"
                    });
            }

            // The silencer row is shown under the condition below; a null or absent trimmer gives
            // no row.
            trimmer = trimmers.SingleOrDefault(trimmer =>
               TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName()
               && TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Function) == "SilencerControlBinaural"
               && TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.FunctionGroup) == "NoiseReduction");
            if (trimmer?.Value is not null && trimmer.Value != "On") // display only if the trimmer is off
            {
                sideProgram.Items.Add(new UIDataItem
                    {
                        LabelKey = "String.FastDataViewReport.InstrumentData.SilencerControl.Label",
                        Locale = locale,
                        DescriptionKey = trimmer.Value == "On" ? "String.Reports.On.Label" : "String.Reports.Off.Label"
                    });
            }
        }

        // Battery size is looked up for the instrument id; when it is empty, a "not present" text
        // is shown instead of the battery part of the instrument name. Virtual so derived reports
        // can replace the row.
        protected virtual UIDataItem CreateBatteryData(string locale, InstrumentKey instrumentKey, InstrumentNameHelper instrumentNameHelper)
        {
            return new UIDataItem
            {
                LabelKey = "String.UserInstructionReport.BatterySize.Label",
                Locale = locale,
                Description = !string.IsNullOrEmpty(BusinessLogic.HipcConfigurationExtensions.BatterySize(instrumentKey.InstrumentId))
                    ? instrumentNameHelper.GetNamePartValue(instrumentKey, InstrumentNameHelper.NamePart.Battery, locale)
                    : this.stringResolver.Value.GetString("String.Common.BatterySize.NotPresent", locale),
            };
        }

        // Adds one row per noise-suppression trimmer found for the slot, in a fixed order. A
        // trimmer is skipped when its value is null or it is read-only. Labels and most
        // descriptions go through the noise-suppression support, which picks a variant-specific
        // resource key from a prefix, a feature name and a suffix.
        protected virtual void CreateNoiseSuppressionData(ProgramSlot programSlot, Trimmer[] trimmers, FastDataViewReportProgram sideProgram, string locale)
        {
            // The NoiseManagement row shows On only for the exact value "On"; any other value
            // shows Off.
            var trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "NoiseManagement", programSlot);
            if (trimmer?.Value != null && !trimmer.IsReadOnly)
            {
                sideProgram.Items.Add(new UIDataItem
                {
                    LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "NoiseManagement", "Label"),
                    Locale = locale,
                    DescriptionKey = trimmer.Value == "On" ? "String.Reports.On.Label" : "String.Reports.Off.Label"
                });
            }

            // For the remaining rows, the trimmer value becomes part of the description suffix.
            // For example, a value X asks for the variant key built from the prefix, the feature
            // name and "X.Label".
            trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "NoiseReductionAttenuationInSimple", programSlot);
            if (trimmer?.Value is not null && !trimmer.IsReadOnly)
            {
                sideProgram.Items.Add(new UIDataItem
                {
                    LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "NoiseManagementSimple", "Label"),
                    Locale = locale,
                    DescriptionKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "NoiseManagementSimple", trimmer.Value + ".Label")
                });
            }

            trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "NoiseReductionAttenuationInComplex", programSlot);
            if (trimmer?.Value is not null && !trimmer.IsReadOnly)
            {
                sideProgram.Items.Add(new UIDataItem
                {
                    LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "NoiseManagementComplex", "Label"),
                    Locale = locale,
                    DescriptionKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "NoiseManagementComplex", trimmer.Value + ".Label")
                });
            }

            // The directionality description uses the "String.NoiseSuppression" prefix and the
            // BeamFormerPattern name, not the report prefix used for its label.
            trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "BeamFormerPattern", programSlot);
            if (trimmer?.Value is not null && !trimmer.IsReadOnly)
            {
                sideProgram.Items.Add(new UIDataItem
                {
                    LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "Directionality", "Label"),
                    Locale = locale,
                    DescriptionKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.NoiseSuppression", "BeamFormerPattern", trimmer.Value + ".Label")
                });
            }

            trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "BeamFormerAndNoiseReductionTransition", programSlot);
            if (trimmer?.Value is not null && !trimmer.IsReadOnly)
            {
                sideProgram.Items.Add(new UIDataItem
                {
                    LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "Transition", "Label"),
                    Locale = locale,
                    DescriptionKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "Transition", trimmer.Value + ".Label")
                });
            }

            trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "OmniDirectionalityPatterns", programSlot);
            if (trimmer?.Value is not null && !trimmer.IsReadOnly)
            {
                sideProgram.Items.Add(new UIDataItem
                {
                    LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "OmniDirectionalityPatterns", "Label"),
                    Locale = locale,
                    DescriptionKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "OmniDirectionalityPatterns", trimmer.Value + ".Label")
                });
            }

            trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "DynamicTargetLossCompensation", programSlot);
            if (trimmer?.Value is not null && !trimmer.IsReadOnly)
            {
                sideProgram.Items.Add(new UIDataItem
                    {
                        LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "DynamicTargetLossCompensation", "Label"),
                        Locale = locale,
                        DescriptionKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.FastDataViewReport.ProgramData", "DynamicTargetLossCompensation", trimmer.Value + ".Label")
                    });
            }

            // The sound and speech description is not variant-based; it maps the value straight to
            // "String.Reports.<value>.Label", while its label uses the ClientReport prefix.
            trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "SensorFusedAutomatics", programSlot);
            if (trimmer?.Value is not null && !trimmer.IsReadOnly)
            {
                var soundSpeechItem = new UIDataItem
                {
                    LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.ClientReport.ProgramData", "SensorFusedAutomatics", "Label"),
                    Locale = locale,
                    DescriptionKey = "String.Reports." + trimmer.Value + ".Label"
                };
                sideProgram.Items.Add(soundSpeechItem);
            }
        }

        // Adds the Verifit section only when CLFS print data has measurement setups. Sides come
        // from the distinct sides of the measurement results, so a side with setups but no results
        // gets no data.
        private void InitializeVerifit(string locale)
        {
            var printData = this.clfsManager.Value.GetPrintData(this.FittingSessionId);
            // Missing print data or results give no active sides, though the method may still
            // create the measurement entry below.
            var activeSides = printData?.MeasurementResults?.Select(c => c.Side).Distinct().ToArray() ?? Array.Empty<StrictSide>();

            // Without setups, the Verifit measurement is never created and MeasurementsVerifit
            // stays empty.
            if (printData?.MeasurementSetups == null)
            {
                return;
            }

            // Created before the side loop, so the report gets one aided entry even if activeSides
            // is empty.
            this.InitializeMeasurementsVerifit(locale);

            // Each active side adds its own data to the single shared aided measurement.
            foreach (var side in activeSides)
            {
                this.ComposeAidedMeasurementDataVerifit(this.aidedMeasurementVerifit, printData.MeasurementSetups.Value(side), locale, side);
            }
        }

        // Creates the aided Verifit measurement only once; later calls leave the existing instance
        // and the collection as they are.
        private void InitializeMeasurementsVerifit(string locale)
        {
            if (this.aidedMeasurementVerifit == null)
            {
                const string resourceKey = "String.FastDataViewReport.Verifit.Measurement.Aided.Label";

                this.aidedMeasurementVerifit = new VerifitReportMeasurement(resourceKey) { Locale = locale };
                this.measurementsVerifit.Add(this.aidedMeasurementVerifit);
            }
        }

        // Builds one side's Verifit data with a "ClfsPrintGraph" view for program slot One. With a
        // null setup, the data has no rows but is still assigned, so the side keeps its graph.
        private void ComposeAidedMeasurementDataVerifit(VerifitReportMeasurement measurement, VerifitMeasurementSetup setup, string locale, StrictSide side)
        {
            var measurementData = new VerifitReportMeasurementData(new GraphName("ClfsPrintGraph", side, ProgramSlot.One).View);

            if (setup != null)
            {
                // A null measurement date gives an empty description. Otherwise the date is
                // formatted with the culture's short date pattern.
                var measurementDate = setup.MeasurementDate;
                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.Date.Label",
                    Locale = locale,
                    Description = measurementDate?.ToString(this.CurrentCulture?.DateTimeFormat.ShortDatePattern, this.CurrentCulture) ?? string.Empty
                });

                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.Signal.Label",
                    Locale = locale,
                    Description = setup.MeasurementSignal
                });

                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.System.Label",
                    Locale = locale,
                    Description = setup.MeasurementSystem
                });
            }

            // Assigning per side lets both sides share one measurement object without overwriting
            // each other.
            measurement.MeasurementData.Assign(side, measurementData);
        }

        // Builds one side's AutoFit aided data: date, signal and system rows on the finish-step
        // print graph for the given procedure. Sides without an instrument are skipped, and their
        // measurement data stays unassigned.
        private void ComposeAidedMeasurementDataAutoFit(AutoFitReportMeasurement measurement, Sideable<AutoFitPrintData> printData, RemProcedure remProcedure, string locale, StrictSide side)
        {
            if (!this.selectionSupport.Value.HasInstrument(side))
            {
                return;
            }

            // Print data for this side; its caller has already checked that the side's Style is
            // not null.
            var printDataValue = printData.Value(side);
            var measurementData = new AutoFitReportMeasurementData(
                new AutoFitGraphName(AutoFitStep.Finish, side, remProcedure: remProcedure, isPrint: true) /* the finish step's print graph (174 AutoFitGraphName's names) */
                    .View);

            // A null aided date gives an empty description, as in the Verifit rows.
            var measurementDate = printDataValue.AidedMeasurementDate;
            measurementData.Items.Add(new UIDataItem
            {
                LabelKey = "String.AutoFitReport.Measurement.Date.Label",
                Locale = locale,
                Description = measurementDate?.ToString(this.CurrentCulture?.DateTimeFormat.ShortDatePattern, this.CurrentCulture) ?? string.Empty
            });

            // The signal row uses the converted signal type in the resource key only when an aided
            // measurement exists; otherwise it points at "String.Empty".
            measurementData.Items.Add(new UIDataItem
            {
                LabelKey = "String.AutoFitReport.Measurement.Signal.Label",
                Locale = locale,
                DescriptionKey = ReportHelpers.HasAidedMeasurement(printDataValue) ? "String.Preferences.Print.Command.InputSpectrum." + SignalTypeConverter.ToSignalType(printDataValue.ReagMeasurementSignalType) + ".Label" : "String.Empty"
            });

            // System name is shown only when an aided measurement exists; otherwise the row is
            // blank but still present.
            measurementData.Items.Add(new UIDataItem
            {
                LabelKey = "String.AutoFitReport.Measurement.System.Label",
                Locale = locale,
                Description = ReportHelpers.HasAidedMeasurement(printDataValue) ? printDataValue.MeasurementSystemName : string.Empty
            });

            // Assigned after all three rows are added.
            measurement.MeasurementData.Assign(side, measurementData);
        }

        // Creates the aided measurement on first use and adds it to its collection. Because the
        // field is passed by ref, later calls see the existing instance and return, so each
        // collection gets at most one entry.
        private static void InitializeAidedMeasurements(ref AutoFitReportMeasurement aidedMeasurement, UICollection<AutoFitReportMeasurement> measurementCollection, string aidedResourceKey, string locale)
        {
            if (aidedMeasurement is not null)
            {
                return;
            }

            aidedMeasurement = new AutoFitReportMeasurement(aidedResourceKey) { Locale = locale };
            measurementCollection.Add(aidedMeasurement);
        }

        // Runs only when the manager reports speechmapping print results. A side whose print data
        // has no Style is skipped, and the measurement entry is created only on the first side
        // that has one.
        private void InitializeAutoFitSpeechmapping(string locale)
        {
            if (!this.autoFitManager.Value.HasAutoFitPrintReportResults(this.FittingSessionId, RemProcedure.Speechmapping))
            {
                return;
            }

            var printData = this.autoFitManager.Value.GetAutoFitPrintData(this.FittingSessionId, RemProcedure.Speechmapping);
            // The measurement is created inside the loop, so with no styled side,
            // MeasurementsAutoFitSpeechmapping stays empty.
            foreach (var side in printData.StrictSides())
            {
                var printDataValue = printData.Value(side);
                if (printDataValue.Style != null)
                {
                    this.InitializeAidedMeasurementsSpeechmapping(locale);
                    this.ComposeAidedMeasurementDataAutoFit(this.aidedMeasurementAutoFitSpeechmapping, printData, RemProcedure.Speechmapping, locale, side);
                }
            }
        }

        // Binds the speechmapping field, its collection and its aided-label resource to the shared
        // lazy creator.
        private void InitializeAidedMeasurementsSpeechmapping(string locale)
        {
            InitializeAidedMeasurements(ref this.aidedMeasurementAutoFitSpeechmapping, this.measurementsAutoFitSpeechmapping, "String.FastDataViewReport.AutoFit.Speechmapping.Measurement.Aided.Label", locale);
        }

        // Same flow as speechmapping for the insertion-gain procedure, with one extra step per
        // styled side that adds adjustment-type rows.
        private void InitializeAutoFitInsertionGain(string locale)
        {
            if (!this.autoFitManager.Value.HasAutoFitPrintReportResults(this.FittingSessionId, RemProcedure.InsertionGain))
            {
                return;
            }

            var printData = this.autoFitManager.Value.GetAutoFitPrintData(this.FittingSessionId, RemProcedure.InsertionGain);
            foreach (var side in printData.StrictSides())
            {
                if (printData.Value(side).Style != null)
                {
                    // Order matters: the measurement must exist before its data is composed, and
                    // the side's data must be assigned before ComposeAdjustmentTypeInsertionGain
                    // reads it.
                    this.InitializeAidedMeasurementsInsertionGain(locale);
                    this.ComposeAidedMeasurementDataAutoFit(this.aidedMeasurementAutoFitInsertionGain, printData, RemProcedure.InsertionGain, locale, side);
                    this.ComposeAdjustmentTypeInsertionGain(side);
                }
            }
        }

        // Binds the insertion-gain field, its collection and its aided-label resource to the
        // shared lazy creator.
        private void InitializeAidedMeasurementsInsertionGain(string locale)
        {
            InitializeAidedMeasurements(ref this.aidedMeasurementAutoFitInsertionGain, this.measurementsAutoFitInsertionGain, "String.FastDataViewReport.AutoFit.InsertionGain.Measurement.Aided.Label", locale);
        }

        // Adds the items of a freshly built insertion-gain finish-step data object to this side's
        // existing measurement data. It relies on ComposeAidedMeasurementDataAutoFit having
        // assigned that side just before.
        private void ComposeAdjustmentTypeInsertionGain(StrictSide side)
        {
            // Uses the same HasInstrument test as ComposeAidedMeasurementDataAutoFit, so it never
            // reads a side whose data was skipped there.
            if (!this.selectionSupport.Value.HasInstrument(side))
            {
                return;
            }

            var adjustmentType = new AutoFitReportMeasurementData(
                new AutoFitGraphName(AutoFitStep.Finish, side, remProcedure: RemProcedure.InsertionGain, isPrint: true) /* as above */
                    .View);

            // Appends after the date, signal and system rows, so any adjustment-type items follow
            // them in the side's list.
            this.aidedMeasurementAutoFitInsertionGain.MeasurementData.Value(side).Items.AddRange(adjustmentType.Items);
        }
    }
}
