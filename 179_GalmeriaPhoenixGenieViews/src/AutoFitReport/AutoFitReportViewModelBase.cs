/*
 * Builds the printable auto-fit report view model for one fitting session. Initialize first runs
 * the base setup. It then loads per-ear auto-fit print data for the procedure a subclass chooses
 * and asks the subclass which ears have measurements. From that it fills the client information,
 * instrument, acoustics and REM settings groups. Each group is held in a left/right Sideable that
 * the public Left and Right properties expose. Measurement rows are created up front according to
 * the procedure, and subclasses fill their per-ear summaries through ComposeAidedMeasurementData.
 * The managers are Lazy values and are read only while the report is built, never in the
 * constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
// using Galmeria.Phoenix.Common.Notification;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
// using Galmeria.Phoenix.CommonUI.Support.Reports;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.GenieViews.Reports;
using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFitPrintData; // the print data 215's IAutoFitManager hands out (202 holds an older one)
using static Galmeria.Phoenix.BusinessLogic.WireLengthExtensions; // WireLength.ToFriendlyString (200)
using InstrumentPrintData = Galmeria.Phoenix.BusinessLogic.InstrumentPrintData; // 200's (its namespace is not imported here)

namespace Galmeria.Phoenix.GenieViews.AutoFitReport;

public abstract class AutoFitReportViewModelBase : ReportViewModelBase
{
    #region Private members

#nullable disable
    /// <summary>
    /// Per-ear print data for the current session and RemProcedure. It is set at the start of
    /// Initialize, so it is null before then, and every per-ear step reads from it.
    /// </summary>
    protected Sideable<AutoFitPrintData> PrintData;

    /// <summary>
    /// Initialize creates these rows only while they are still null, so instances set earlier are
    /// kept. Each row it creates is also added to Measurements.
    /// </summary>
    protected AutoFitReportMeasurement UnaidedMeasurement;
    protected AutoFitReportMeasurement AidedMeasurement;
    /// <summary>
    /// Per-ear result of HasMeasurements. An ear marked false gets no instrument, acoustics, REM
    /// settings or measurement summary.
    /// </summary>
    protected Sideable<bool> HasAutoFitData;

    /// <summary>
    /// The office client manager.
    /// </summary>
    private readonly Lazy<IOfficeClientManager> clientManager;

    /// <summary>
    /// The clinical data manager.
    /// </summary>
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;

    /// <summary>
    /// The instrument selection manager.
    /// </summary>
    private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;

    /// <summary>
    /// The office session manager.
    /// </summary>
    private readonly Lazy<IOfficeSessionManager> sessionManager;

    /// <summary>
    /// The fitting support
    /// </summary>
    private readonly Lazy<IFittingSupport> fittingSupport;

    /// <summary>
    /// The auto fit manager
    /// </summary>
    private readonly Lazy<IAutoFitManager> autoFitManager;

    /// <summary>
    /// Two display columns filled with client-level items rather than per-ear data. They are
    /// created once per instance, and InitializeClientInformation only appends to them.
    /// </summary>
    private readonly Sideable<HierarchicalUIData> clientInformationGrouped = new()
    {
        Left = new HierarchicalUIData(),
        Right = new HierarchicalUIData()
    };

    /// <summary>
    /// The same UIDataItem objects added to ClientInformation are also added here, so one item
    /// instance can appear in several groups.
    /// </summary>
    private readonly Sideable<UICollection<UIDataItem>> programHeaders = new()
    {
        Left = new UICollection<UIDataItem>(),
        Right = new UICollection<UIDataItem>()
    };

    /// <summary>
    /// Per-ear SII grid data exposed through LeftSiiGridData and RightSiiGridData. It is protected
    /// and is not filled by this class.
    /// </summary>
    protected readonly Sideable<ClientReportGridData> siiGridData = new();

    /// <summary>
    /// Assigned per ear in Initialize only when that ear has auto-fit data; otherwise the side
    /// keeps its default value.
    /// </summary>
    private readonly Sideable<HierarchicalUIData> instruments = new();

    /// <summary>
    /// Left unassigned for an ear whose acoustics group ends up with no items, even when that ear
    /// has data.
    /// </summary>
    private readonly Sideable<HierarchicalUIData> acoustics = new();

    private readonly Sideable<HierarchicalUIData> remSettings = new();

    /// <summary>
    /// Backing list for Measurements, kept in insertion order, so for a fit the unaided row comes
    /// before the aided row.
    /// </summary>
    private readonly UICollection<AutoFitReportMeasurement> measurements = new();

    private readonly Lazy<IPhoenixStringResolver> stringResolver;

    private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

    private readonly Lazy<IProgramInfoProvider> programInfoProvider;

    /// <summary>
    /// Not resolved here; it is handed on to each AutoFitRemFeature row.
    /// </summary>
    private Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
#nullable enable
    #endregion

    #region Properties

    /// <summary>
    /// Decides which procedure's print data is fetched and which measurement rows
    /// InitializeAidedMeasurements creates.
    /// </summary>
    protected abstract RemProcedure RemProcedure { get; }

    /// <summary>
    /// Called once per Initialize, after PrintData is set, so an override can read it. Its per-ear
    /// result gates all per-ear content.
    /// </summary>
    protected abstract Sideable<bool> HasMeasurements();

    public ClientReportGridData RightSiiGridData => siiGridData.Right;

    public ClientReportGridData LeftSiiGridData => siiGridData.Left;

    public HierarchicalUIData LeftClientInformationGroup => clientInformationGrouped.Left;

    public HierarchicalUIData RightClientInformationGroup => clientInformationGrouped.Right;

    public IEnumerable<UIDataItem> LeftProgramHeaders => programHeaders.Left;

    public IEnumerable<UIDataItem> RightProgramHeaders => programHeaders.Right;

    public HierarchicalUIData LeftAcoustics => acoustics.Left;

    public HierarchicalUIData RightAcoustics => acoustics.Right;

    public HierarchicalUIData LeftRemSettings => remSettings.Left;

    public HierarchicalUIData RightRemSettings => remSettings.Right;

    public HierarchicalUIData LeftInstrument => instruments.Left;

    public HierarchicalUIData RightInstrument => instruments.Right;

    public IEnumerable<AutoFitReportMeasurement> Measurements => measurements;

    #endregion Properties

    #region Constructor

    /// <summary>
    /// Only stores the Lazy dependencies and passes the shared ones to the base class. No Value is
    /// read here, so construction creates no manager.
    /// </summary>
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Complex ViewModel")]
    protected AutoFitReportViewModelBase(
        IViewModelSupport viewModelSupport,
        Lazy<IOfficeClientManager> clientManager,
        Lazy<IClinicalDataManager> clinicalDataManager,
        Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
        Lazy<IOfficeSessionManager> sessionManager,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<ITemporarySessionManager> temporarySessionManager,
        Lazy<ITrimmerManager> trimmerManager,
        Lazy<IAcousticsManager> acousticsManager,
        Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
        Lazy<IAutoFitManager> autoFitManager,
        Lazy<ISortingService> sortingService,
        Lazy<IPhoenixStringResolver> stringResolver,
        Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
        Lazy<IProgramInfoProvider> programInfoProvider,
        Lazy<ILocalControlsSupport> localControlsSupport,
        Lazy<INoiseSuppressionSupport> noiseSuppressionSupport) : base(viewModelSupport,
            trimmerManager,
            frequencyLoweringTrimmerHelper,
            temporarySessionManager,
            acousticsManager,
            sortingService,
            localControlsSupport)
    {
        this.clientManager = clientManager;
        this.clinicalDataManager = clinicalDataManager;
        this.instrumentSelectionManager = instrumentSelectionManager;
        this.sessionManager = sessionManager;
        this.fittingSupport = fittingSupport;
        this.autoFitManager = autoFitManager;
        this.stringResolver = stringResolver;
        this.displayDateTimeProvider = displayDateTimeProvider;
        this.programInfoProvider = programInfoProvider;
        this.noiseSuppressionSupport = noiseSuppressionSupport;
    }

    #endregion

    #region ReportViewModelBase Members

    public override void Initialize(object state, string locale)
    {
        base.Initialize(state, locale);

        // Fetched before HasMeasurements is called so the per-ear flags can be derived from it.
        // Every lookup in this method uses the same session id.
        PrintData = autoFitManager.Value.GetAutoFitPrintData(fittingSupport.Value.SessionId, RemProcedure);
        HasAutoFitData = HasMeasurements();

        // Acoustic options taken from the stored print data. A side with none falls back, inside
        // the loop, to the current instrument selection.
        var acousticOptions = PrintData.ToAcousticOptions();

        int clientAgeInMonths = clinicalDataManager.Value.GetBasicPersonalProfile(fittingSupport.Value.SessionId).AgeInMonths;

        InitializeClientInformation(clientAgeInMonths, locale);

        var instrumentSelection = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId);

        // Rows are created before the ear loop and regardless of HasAutoFitData, so they exist
        // even when neither ear has data.
        InitializeAidedMeasurements(locale);

        // Left is processed before Right. The ears are independent, and an ear whose flag is false
        // is skipped entirely.
        foreach (var side in new StrictSide[]
        {
            StrictSide.Left, StrictSide.Right
        })
        {
            if (HasAutoFitData.Value(side))
            {
                var instrumentPrintData = PrintData.Value(side).ToInstrumentPrintData();

                // A new helper is made for each ear and given the lazy resolvers, so it can
                // resolve strings and program information itself.
                AutoFitInstrumentPrintDataHelper instrumentPrintDataHelper = new AutoFitInstrumentPrintDataHelper(stringResolver, programInfoProvider);
                var instrument = instrumentPrintDataHelper.CreateInstrument(side, instrumentPrintData, locale);
                //Add demo flex graphics
                if (instrumentPrintData.IsDemoFlexInstrument)
                {
                    // Demo instruments get a badge style key in place of their default graphic.
                    instrument.GraphicKey = "Style.Control.DemoManager.Badge.Label";
                }

                instruments.Assign(side, instrument);
                AcousticOption[]? acousticOption = null;
                bool isCustom = false;
                // Print data takes precedence: its acoustics and IsCustom flag are used. Only when
                // it has none for this ear are both values taken from the selection's instrument
                // id. If neither source covers the ear, acousticOption stays null.
                if (acousticOptions.Value(side) != null)
                {
                    acousticOption = AutoFitInstrumentPrintDataHelper.ToAcousticOptions(acousticOptions.Value(side));
                    isCustom = instrumentPrintData.IsCustom;
                }
                else if (instrumentSelection.HasSide(side))
                {
                    acousticOption = GetAcousticOptions(instrumentSelection.Value(side).InstrumentId);
                    isCustom = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.IsCustom(instrumentSelection.Value(side).InstrumentId);
                }
                // This empty header group is used when no acoustic options were found, and it can
                // still receive the wire-length item.
                var data = new HierarchicalUIData()
                {
                    LabelKey = Keys.String.ClientReport.InstrumentData.Acoustics.Header,
                    Locale = locale
                };
                if (acousticOption is not null)
                {
                    // Replaced whole, so the group's items then come from GetAcousticsData.
                    data = GetAcousticsData(acousticOption, instrumentSelection.Value(side), isCustom, locale);
                }
                if (instrumentPrintData.IsSmartSpeakerModuleSupported)
                {
                    data.Items.Add(CreateWireLengthDataItem(instrumentPrintData, locale));
                }
                // An ear with neither acoustics nor a wire-length item leaves acoustics
                // unassigned, so no empty header is shown.
                if (data.Items.Count() > 0)
                {
                    acoustics.Assign(side, data);
                }
                InitializeRemSettingsData(locale, side);
            }
        }
    }

    /// <summary>
    /// Initialize the client information group.
    /// </summary>
    /// <param name="clientAgeInMonths">The client age in months.</param>
    /// <param name="locale">The locale.</param>
    private void InitializeClientInformation(int clientAgeInMonths, string locale)
    {
        // Without a client id, neither summary is loaded, and the client-specific fields below
        // fall back to empty strings.
        var clientSummary = fittingSupport.Value.ClientId != null ? clientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId) : null;

        OfficeSessionSummary? sessionSummary = null;
        var clientSessionSummary = fittingSupport.Value.ClientId != null ? sessionManager.Value.LoadClientSessionSummary(fittingSupport.Value.ClientId) : null;
        // The session summary comes from the client's active session. With no active session, the
        // session date below falls back to the current time.
        if (clientSessionSummary?.ActiveSessionId != null)
        {
            sessionSummary = sessionManager.Value.LoadSessionSummary(clientSessionSummary.ActiveSessionId);
        }

        // ClientInformation is replaced on each call, unlike the column collections, which are
        // only appended to.
        ClientInformation = new HierarchicalUIData()
        {
            LabelKey = Keys.String.ClientReport.ClientInformation.Header,
            Locale = locale
        };

        // Hearing care professional
        var item = new UIDataItem
        {
            LabelKey = Keys.String.ClientReport.ClientInformation.HearingCareProfessional.Label,
            Locale = locale,
            Description = fittingSupport.Value.ActiveUserName ?? string.Empty
        };

        // Each item goes into the full list plus chosen columns. The hearing care professional and
        // the session date go to the right program header and the right group.
        ClientInformation.Items.Add(item);
        programHeaders.Right.Add(item);
        clientInformationGrouped.Right.Items.Add(item);

        // Session date
        DateTime sessionDate = sessionSummary?.CreationDate ?? DateTime.Now;
        item = new UIDataItem
        {
            LabelKey = Keys.String.ClientReport.ClientInformation.SessionDate.Label,
            Locale = locale,
            Description = displayDateTimeProvider.Value.ToShortDateString(sessionDate, false)
        };

        ClientInformation.Items.Add(item);
        programHeaders.Right.Add(item);
        clientInformationGrouped.Right.Items.Add(item);

        // Client number
        item = new UIDataItem
        {
            LabelKey = Keys.String.ClientReport.ClientInformation.ClientNumber.Label,
            Locale = locale,
            Description = clientSummary != null ? clientSummary.ClientNumber : string.Empty
        };

        ClientInformation.Items.Add(item);
        // Client number sits in the left program header but in the right group.
        programHeaders.Left.Add(item);
        clientInformationGrouped.Right.Items.Add(item);

        // Client name
        string clientName = string.Empty;
        if (clientSummary != null)
        {
            // The resolved format receives FirstName as argument 0 and LastName as argument 1.
            string clientNameFormat = stringResolver.Value.GetString("String.ClientReport.ClientInformation.ClientName.Format(FirstName.LastName)", locale);
            clientName = string.Format(CurrentCulture, clientNameFormat, clientSummary.FirstName, clientSummary.LastName);
        }

        item = new UIDataItem
        {
            LabelKey = Keys.String.ClientReport.ClientInformation.ClientName.Label,
            Locale = locale,
            Description = clientName,
            Id = "ClientName"
        };

        ClientInformation.Items.Add(item);
        programHeaders.Left.Add(item);
        clientInformationGrouped.Left.Items.Add(item);

        // Birthday
        item = new UIDataItem
        {
            LabelKey = Keys.String.ClientReport.ClientInformation.Birthday.Label,
            Locale = locale,
            Description = clientSummary != null && !clientSummary.BirthDate.Equals(DateConstants.Unspecified)
            ? displayDateTimeProvider.Value.ToShortDateString(clientSummary.BirthDate, false)
            : string.Empty
        };

        // Birthday and age appear only in the full list and the left group, not in the program
        // headers. A birth date equal to DateConstants.Unspecified prints as empty.
        ClientInformation.Items.Add(item);
        clientInformationGrouped.Left.Items.Add(item);

        // Client age
        item = new UIDataItem
        {
            LabelKey = Keys.String.ClientReport.ClientInformation.Age.Label,
            Locale = locale,
            Description = PersonalProfileAgeGroupDefinition.GetLocalizedClientAgeName(clientAgeInMonths, locale)
        };

        ClientInformation.Items.Add(item);
        clientInformationGrouped.Left.Items.Add(item);
    }

    /// <summary>
    /// The localized not-present text from the common smart speaker module keys is passed to
    /// ToFriendlyString along with the wire length.
    /// </summary>
    private UIDataItem CreateWireLengthDataItem(InstrumentPrintData instrumentPrintData, string locale)
    {
        return new UIDataItem
        {
            LabelKey = Keys.String.ClientReport.InstrumentData.SmartSpeakerModule.WireLength.Label,
            Locale = locale,
            Description = instrumentPrintData.WireLength.ToFriendlyString(
                stringResolver.Value.GetString(Keys.String.Common.SmartSpeakerModule.WireLength.NotPresent, locale))
        };
    }

    /// <summary>
    /// Builds one ear's REM settings group from PrintData's REM features, sorted by Id under the
    /// AutoFitReportRemFeatures key. Null RemFeatures are treated as empty.
    /// </summary>
    private void InitializeRemSettingsData(string locale, StrictSide side)
    {
        var data = new HierarchicalUIData()
        {
            LabelKey = Keys.String.AutoFitReport.RemSettings,
            Locale = locale
        };
        var autoFitPrintData = PrintData.Value(side);
        var features = autoFitPrintData.RemFeatures ?? [];

        var sortedFeatures = SortingService.Value.Sort("AutoFitReportRemFeatures", features, (feature => feature.Id));
        foreach (var feature in sortedFeatures)
        {
            data.Items.Add(new AutoFitRemFeature(noiseSuppressionSupport, feature.Id, feature.Value, locale));
        }



        // The group is always built but only published when the ear has data and an aided
        // measurement. Otherwise remSettings keeps its current value for that side.
        if (HasAutoFitData.Value(side) && ReportHelpers.HasAidedMeasurement(autoFitPrintData))
        {
            remSettings.Assign(side, data);
        }
    }

    /// <summary>
    /// Fit adds an unaided row and then an aided row, Estimation adds only the aided row, and any
    /// other procedure adds none. The null checks stop a repeated call from adding the same row
    /// twice.
    /// </summary>
    private void InitializeAidedMeasurements(string locale)
    {
        switch (RemProcedure)
        {
            case RemProcedure.Fit:
                if (UnaidedMeasurement == null)
                {
                    UnaidedMeasurement = new AutoFitReportMeasurement(Keys.String.AutoFitReport.Measurement.Unaided)
                    {
                        Locale = locale
                    };

                    measurements.Add(UnaidedMeasurement);
                }

                if (AidedMeasurement == null)
                {
                    AidedMeasurement = new AutoFitReportMeasurement(Keys.String.AutoFitReport.Measurement.Aided)
                    {
                        Locale = locale
                    };

                    measurements.Add(AidedMeasurement);
                }
                break;

            case RemProcedure.Estimation:
                if (AidedMeasurement == null)
                {
                    AidedMeasurement = new AutoFitReportMeasurement(Keys.String.AutoFitReport.Measurement.Aided)
                    {
                        Locale = locale
                    };

                    measurements.Add(AidedMeasurement);
                }
                break;
        }
    }

    /// <summary>
    /// Fills one ear's summary on the given row and does nothing for an ear without auto-fit data.
    /// This class never calls it, so subclasses choose the row and the moment.
    /// </summary>
    protected virtual void ComposeAidedMeasurementData(AutoFitReportMeasurement measurement, string locale, StrictSide side)
    {
        if (HasAutoFitData.Value(side))
        {
            var printData = PrintData.Value(side);

            // The summary is bound to the graph view named for the displaying step of this ear and
            // procedure.
            var measurementSummary = new AutoFitReportMeasurementData(new AutoFitGraphName(AutoFitStep.Displaying, side, RemProcedure, true).View);
            // A missing AidedMeasurementDate is formatted as the default value of its type rather
            // than left empty.
            measurementSummary.Items.Add(new UIDataItem
            {
                LabelKey = Keys.String.AutoFitReport.Measurement.Date.Label,
                Locale = locale,
                Description = displayDateTimeProvider.Value.ToShortDateString(printData.AidedMeasurementDate ?? default, false) ?? string.Empty
            });

            // A resolvable key is built from the signal type. For example, a signal type rendering
            // as X gives String.Preferences.Print.Command.InputSpectrum.X.Label. Without an aided
            // measurement the key is Keys.String.Empty.
            measurementSummary.Items.Add(new UIDataItem
            {
                LabelKey = Keys.String.AutoFitReport.Measurement.Signal.Label,
                Locale = locale,
                DescriptionKey = !ReportHelpers.HasAidedMeasurement(printData) ?
                    Keys.String.Empty :
                    $"String.Preferences.Print.Command.InputSpectrum.{printData.ReagMeasurementSignalType.ToSignalType()}.Label"
            });

            measurementSummary.Items.Add(new UIDataItem
            {
                LabelKey = Keys.String.AutoFitReport.Measurement.System.Label,
                Locale = locale,
                Description = ReportHelpers.HasAidedMeasurement(printData) ? printData.MeasurementSystemName : string.Empty
            });

            // The rationale's Source is used first. TargetSource applies when AutoFitRationale is
            // null or yields a null Source.
            measurementSummary.Items.Add(new UIDataItem
            {
                LabelKey = Keys.String.AutoFitReport.Measurement.TargetSource.Label,
                Locale = locale,
                DescriptionKey = !ReportHelpers.HasAidedMeasurement(printData) ?
                    Keys.String.Empty :
                    $"String.AutoFitReport.Measurement.TargetSource.{printData.AutoFitRationale?.Source ?? printData.TargetSource}.Label"
            });

            // Stored per ear, so calling this once for each side fills both halves of the row.
            measurement.MeasurementData.Assign(side, measurementSummary);
        }
    }

    #endregion
}
