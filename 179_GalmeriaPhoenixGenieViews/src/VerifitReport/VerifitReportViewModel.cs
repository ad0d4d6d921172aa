/*
 * Builds the data behind a printed real-ear verification report for the current fitting session.
 * The report has a client header, and per ear the instrument, acoustics, REM feature settings,
 * measurement setup, RECD setup and grid, and SII grid. Initialize drives everything: it loads the
 * client's age and header fields, then reads the print data once from the CLFS manager. It fills
 * the instrument and acoustics blocks for each ear that has instrument data. It fills the
 * remaining blocks for each distinct ear found among the measurement results. Results go into
 * per-side Sideable fields that the public properties expose to the view; the lists are appended
 * to, so Initialize is meant to run once per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.AutoFitReport;
using Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup;
using Galmeria.Phoenix.GenieViews.Reports;
using AutoFitRemFeature = Galmeria.Phoenix.GenieViews.AutoFitReport.AutoFitRemFeature;

namespace Galmeria.Phoenix.GenieViews.VerifitReport
{
    /// <summary>
    /// View model for Verifit-report.
    /// </summary>
    [Export(typeof(VerifitReportViewModel), IsSingleton = false)]
    public class VerifitReportViewModel : ReportViewModelBase
    {
        /// <summary>
        /// Services are held as Lazy and resolved through .Value only when a section is built, so
        /// an unused service is never created.
        /// </summary>
        private readonly Lazy<IOfficeClientManager> clientManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IOfficeSessionManager> sessionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        /// <summary>
        /// Both sides start as empty containers because InitializeClientInformation adds items
        /// straight into Left and Right instead of assigning new groups.
        /// </summary>
        private readonly Sideable<HierarchicalUIData> clientInformationGrouped = new Sideable<HierarchicalUIData>
        {
            Left = new HierarchicalUIData(),
            Right = new HierarchicalUIData(),
        };
        /// <summary>
        /// Sides are filled only by Assign in InitializeRecdInformation, and only when that ear has
        /// RECD setup data; Initialize checks both sides before building the RECD header.
        /// </summary>
        private readonly Sideable<HierarchicalUIData> recdInformationGrouped = new Sideable<HierarchicalUIData>();
        /// <summary>
        /// Appended to, not replaced: the right list gets the clinician and session date, and the
        /// left list gets the client number and name.
        /// </summary>
        private readonly Sideable<UICollection<UIDataItem>> programHeaders = new Sideable<UICollection<UIDataItem>>
        {
            Left = new UICollection<UIDataItem>(),
            Right = new UICollection<UIDataItem>(),
        };
        private readonly Sideable<ClientReportGridData> realEarData = new Sideable<ClientReportGridData>();
        private readonly Sideable<HierarchicalUIData> instrumentAcoustics = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> instruments = new Sideable<HierarchicalUIData>();
        /// <summary>
        /// Shared by both ears and holding at most one entry, because InitializeMeasurements adds
        /// the aided measurement only when it does not exist yet.
        /// </summary>
        private readonly UICollection<VerifitReportMeasurement> measurements = new UICollection<VerifitReportMeasurement>();
        private readonly Sideable<HierarchicalUIData> remFeatures = new Sideable<HierarchicalUIData>();
        private readonly Sideable<ClientReportGridData> siiGridData = new Sideable<ClientReportGridData>();
        /// <summary>
        /// Created on the first InitializeMeasurements call and reused for the next ear, so a
        /// single report entry carries both sides' setup rows in its MeasurementData.
        /// </summary>
        private VerifitReportMeasurement? aidedMeasurement;

        /// <summary>
        /// Initializes a new instance of the VerifitReportViewModel class.
        /// </summary>
        /// <param name="viewModelSupport">
        /// The <see cref="IViewModelSupport"/> instance to be used for view model support internally.
        /// </param>
        [ImportingConstructor]
        public VerifitReportViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IOfficeClientManager> clientManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IOfficeSessionManager> sessionManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IClfsManager> clfsManager,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(viewModelSupport, trimmerManager, frequencyLoweringTrimmerHelper, temporarySessionManager, acousticsManager, sortingService, localControlsSupport)
        {
            // Only the services this class uses directly are kept; the trimmer, acoustics,
            // sorting, temporary session and local control services go to the base constructor.
            this.clientManager = clientManager;
            this.clinicalDataManager = clinicalDataManager;
            this.sessionManager = sessionManager;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.clfsManager = clfsManager;
            this.stringResolver = stringResolver;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
        }

        /// <summary>
        /// Gets the left header client identifying data.
        /// </summary>
        public HierarchicalUIData LeftClientInformationGroup => this.clientInformationGrouped.Left;

        /// <summary>
        /// Gets the right header client identifying data.
        /// </summary>
        public HierarchicalUIData RightClientInformationGroup => this.clientInformationGrouped.Right;

        /// <summary>
        /// Gets the RECD header.
        /// </summary>
        public UIDataItem RecdInformation { get; protected set; }

        /// <summary>
        /// Gets the left header program specifiers.
        /// </summary>
        public IEnumerable<UIDataItem> LeftProgramHeaders => this.programHeaders.Left;

        /// <summary>
        /// Gets the right header program specifiers.
        /// </summary>
        public IEnumerable<UIDataItem> RightProgramHeaders => this.programHeaders.Right;

        /// <summary>
        /// Gets the Instrument data (left ear).
        /// </summary>
        public HierarchicalUIData LeftInstrumentBasicData => this.instruments.Left;

        /// <summary>
        /// Gets the Instrument data (right ear).
        /// </summary>
        public HierarchicalUIData RightInstrumentBasicData => this.instruments.Right;

        /// <summary>
        /// Gets the right ear acoustic options.
        /// </summary>
        public HierarchicalUIData RightInstrumentAcoustics => this.instrumentAcoustics.Right;

        /// <summary>
        /// Gets the left ear acoustic options.
        /// </summary>
        public HierarchicalUIData LeftInstrumentAcoustics => this.instrumentAcoustics.Left;

        /// <summary>
        /// Gets the right ear REM settings.
        /// </summary>
        public HierarchicalUIData RightRemFeatures => this.remFeatures.Right;

        /// <summary>
        /// Gets the left ear REM settings.
        /// </summary>
        public HierarchicalUIData LeftRemFeatures => this.remFeatures.Left;

        /// <summary>
        /// Gets the measurement info data.
        /// </summary>
        public IEnumerable<VerifitReportMeasurement> Measurements => this.measurements;

        /// <summary>
        /// Gets the left recd data grid.
        /// </summary>
        public ClientReportGridData LeftRealEarGridData => this.realEarData.Left;

        /// <summary>
        /// Gets the right recd data grid.
        /// </summary>
        public ClientReportGridData RightRealEarGridData => this.realEarData.Right;

        /// <summary>
        /// Gets the left header client RECD info.
        /// </summary>
        public HierarchicalUIData LeftRecdClientInformationGroup => this.recdInformationGrouped.Left;

        /// <summary>
        /// Gets the right header client RECD info.
        /// </summary>
        public HierarchicalUIData RightRecdClientInformationGroup => this.recdInformationGrouped.Right;

        /// <summary>
        /// Gets the data for the SII table for the right ear.
        /// </summary>
        public ClientReportGridData RightSiiGridData => this.siiGridData.Right;

        /// <summary>
        /// Gets the data for the SII table for the left ear.
        /// </summary>
        public ClientReportGridData LeftSiiGridData => this.siiGridData.Left;

        /// <inheritdoc/>
        public override void Initialize(object? state, string? locale)
        {
            // Base initialization comes first because the steps below read inherited members such
            // as CurrentCulture and SortingService.
            base.Initialize(state, locale);

            // Precondition: the session must have a basic personal profile, because the
            // null-forgiving access reads AgeInMonths directly.
            var ageInMonths = this.clinicalDataManager.Value.GetBasicPersonalProfile(this.fittingSupport.Value.SessionId)!.AgeInMonths;
            this.InitializeClientInformation(ageInMonths, locale);

            // Print data is fetched once and shared by every per-side step below. It may be null,
            // and then every ?. chain yields null and only the client header gets content.
            var printData = this.clfsManager.Value.GetPrintData(this.fittingSupport.Value.SessionId);

            // The ears that have measurement results decide which ears get REM, measurement, RECD,
            // real-ear and SII sections. For example, results tagged Left, Left, Right give [Left,
            // Right]. Null print data or null results give an empty array, so the loop below does
            // nothing.
            var distinctSides = printData?.MeasurementResults?
                .Select(c => c.Side)
                .Distinct()
                .ToArray() ?? Array.Empty<StrictSide>();

            // Instrument blocks depend on InstrumentData rather than on measurement results, so an
            // ear can show its instrument without any measurement sections.
            if (printData?.InstrumentData?.Left != null)
            {
                // AcousticOptions may be missing for a side; the null then reaches
                // InitializeAcousticsData, which keeps an empty default group in that case.
                this.InitializeInstrumentData(
                    StrictSide.Left,
                    instrumentPrintData: printData?.InstrumentData?.Value(StrictSide.Left),
                    acoustics: printData?.AcousticOptions?.Value(StrictSide.Left),
                    locale);
            }

            if (printData?.InstrumentData?.Right != null)
            {
                this.InitializeInstrumentData(
                    StrictSide.Right,
                    instrumentPrintData: printData?.InstrumentData?.Value(StrictSide.Right),
                    acoustics: printData?.AcousticOptions?.Value(StrictSide.Right),
                    locale);
            }

            // One SII factory is built from the whole print data and then asked for each side
            // inside the loop; it is constructed even when printData is null.
            var siiFactory = new SiiPrintDataFactory(printData, this.CurrentCulture, locale);

            // For each ear the steps run in a fixed order: REM settings, aided measurement, RECD
            // setup, RECD grid, then SII. The first ear to reach InitializeMeasurements creates
            // the shared aided entry.
            foreach (var side in distinctSides)
            {
                this.InitializeRemSettingsData(locale, values: printData?.RemFeatures?.Value(side), side);
                this.InitializeMeasurements(locale, printData, side);
                this.InitializeRecdInformation(locale, setup: printData?.VerifitRECDs?.Value(side), side);
                this.InitializeRealEarData(side, recdData: printData?.VerifitRECDs?.Value(side), locale);
                this.InitializeSiiGridData(siiFactory, side);
            }

            // The RECD header is created once if either ear received a RECD group. For example, if
            // only the right ear has VerifitRECDs, the header is still set and RecdInformation
            // stops being null.
            if (this.LeftRecdClientInformationGroup?.Items != null ||
                this.RightRecdClientInformationGroup?.Items != null)
            {
                this.InitializeRecdHeader(locale);
            }
        }

        /// <summary>
        /// Fills ClientInformation and splits the client fields between the left and right groups
        /// and the program header lists. Without a client id, the client number, name and birth
        /// date fall back to empty strings.
        /// </summary>
        private void InitializeClientInformation(int clientAgeInMonths, string? locale)
        {
            var clientId = this.fittingSupport.Value.ClientId;

            // Both summaries load only when a client id exists; otherwise they stay null and every
            // dependent field uses its fallback.
            var clientSummary = clientId != null ? this.clientManager.Value.LoadClientSummary(clientId) : null;
            OfficeSessionSummary? sessionSummary = null;

            var clientSessionSummary = clientId != null ? this.sessionManager.Value.LoadClientSessionSummary(clientId) : null;
            // A session summary is loaded only for an active session id, and only that summary
            // supplies the printed session date.
            if (clientSessionSummary?.ActiveSessionId != null)
            {
                sessionSummary = this.sessionManager.Value.LoadSessionSummary(clientSessionSummary.ActiveSessionId);
            }

            this.ClientInformation = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.ClientInformation.Header",
                Locale = locale,
            };

            // The same UIDataItem instance goes into both the program header list and the client
            // group, so any later change to it shows in both places.
            var hearingClinician = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.HearingCareProfessional.Label",
                Locale = locale,
                Description = this.fittingSupport.Value.ActiveUserName ?? string.Empty,
            };
            this.programHeaders.Right.Add(hearingClinician);
            this.clientInformationGrouped.Right.Items.Add(hearingClinician);

            // Without a session summary, the current local date is printed using the culture's
            // short date pattern.
            var date = sessionSummary?.CreationDate ?? DateTime.Now;
            var clientDate = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.SessionDate.Label",
                Locale = locale,
                Description = date.ToString(this.CurrentCulture.DateTimeFormat.ShortDatePattern, this.CurrentCulture),
            };
            this.programHeaders.Right.Add(clientDate);
            this.clientInformationGrouped.Right.Items.Add(clientDate);

            var clientNumber = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.ClientNumber.Label",
                Locale = locale,
                Description = clientSummary != null ? clientSummary.ClientNumber : string.Empty,
            };
            this.programHeaders.Left.Add(clientNumber);
            // The client number is placed in the left program headers but in the right client
            // group, beside the clinician and date.
            this.clientInformationGrouped.Right.Items.Add(clientNumber);

            var fullNameLabel = string.Empty;

            if (clientSummary != null)
            {
                // The format resource receives FirstName as argument 0 and LastName as argument 1,
                // so the resource text decides the display order of the two names.
                var fullNameFormat = this.stringResolver.Value.GetString("String.ClientReport.ClientInformation.ClientName.Format(FirstName.LastName)", locale);

                fullNameLabel =
                    string.Format(
                        this.CurrentCulture,
                        fullNameFormat,
                        clientSummary!.FirstName,
                        clientSummary.LastName);
            }

            var clientFullName = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.ClientName.Label",
                Locale = locale,
                Description = fullNameLabel,
            };
            this.programHeaders.Left.Add(clientFullName);
            this.clientInformationGrouped.Left.Items.Add(clientFullName);

            // The birth date is blank when no summary was loaded or when BirthDate equals the
            // DateConstants.Unspecified value.
            var birthDate = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.Birthday.Label",
                Locale = locale,
                Description = clientSummary == null || clientSummary.BirthDate.Equals(DateConstants.Unspecified)
                        ? string.Empty
                        : clientSummary.BirthDate.ToString(this.CurrentCulture.DateTimeFormat.ShortDatePattern, this.CurrentCulture),
            };
            this.clientInformationGrouped.Left.Items.Add(birthDate);

            // The age text is a localized age-group name derived from the month count passed in,
            // not a plain number.
            var age = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.Age.Label",
                Locale = locale,
                Description = PersonalProfileAgeGroupDefinition.GetLocalizedClientAgeName(clientAgeInMonths, locale, this.stringResolver.Value),
            };
            this.clientInformationGrouped.Left.Items.Add(age);
        }

        /// <summary>
        /// Builds one ear's instrument block. The title is made from family, style and fitting
        /// level, and rows follow in order: serial, optional receiver serial, battery, rationale,
        /// program. The block is then stored for the side and the acoustics are built. A null
        /// instrumentPrintData returns early, so that ear also gets no acoustics block.
        /// </summary>
        private void InitializeInstrumentData(StrictSide side, InstrumentPrintData? instrumentPrintData, StringProperty[]? acoustics, string? locale)
        {
            if (instrumentPrintData == null)
            {
                return;
            }

            var instrumentNameHelper = new InstrumentNameHelper(this.stringResolver);
            string name = instrumentPrintData!.FamilyName;
            string? style = instrumentPrintData.Style;
            string? fittingLevel = instrumentPrintData.FittingLevel;
            var localizedInstrumentName = instrumentNameHelper.GetLocalizedInstrumentName(name, style, fittingLevel, locale, true);

            var data = new HierarchicalUIData
            {
                Label = localizedInstrumentName,
            };

            this.InitializeSerialNumberData(instrumentPrintData.SerialNumber, locale, data);
            // The receiver serial row appears only when the instrument selected for this side has
            // smart speaker module data.
            if (this.selectionSupport.Value.Instruments[side]?.SmartSpeakerModuleData != null)
            {
                this.InitializeReceiverSerialNumberData(instrumentPrintData.ReceiverSerialNumber, locale, data);
            }

            this.InitializeBatteryData(instrumentPrintData.BatterySize, locale, data, instrumentNameHelper);
            this.InitializeFittingRationaleData(instrumentPrintData.FittingSoftwareRationale, locale, data);
            this.InitializeProgramSelected(locale, data);

            // Demo instruments get a badge graphic key on the block; other instruments keep none.
            if (instrumentPrintData.IsDemoFlexInstrument)
            {
                data.GraphicKey = "Style.Control.DemoManager.Badge.Label";
            }

            this.instruments.Assign(side, data);

            // Acoustics are built after the instrument block is assigned and read the same print
            // data for IsCustom and WireLength.
            this.InitializeAcousticsData(side, acoustics, instrumentPrintData, locale);
        }

        /// <summary>
        /// Starts from an empty labelled group and replaces it with the base class result when
        /// acoustic properties exist. A wire length row is added when a smart speaker module is
        /// present. The group is assigned only if it has at least one item, so an ear with neither
        /// keeps no acoustics block.
        /// </summary>
        private void InitializeAcousticsData(StrictSide side, StringProperty[]? acousticProperties, InstrumentPrintData instrumentPrintData, string? locale)
        {
            var acousticData = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.InstrumentData.Acoustics.Header",
                Locale = locale,
            };

            // An empty array is treated like null: the default empty group is kept instead of
            // calling GetAcousticsData.
            if (acousticProperties != null && acousticProperties.Any())
            {
                AcousticOption[] acousticOptions = AutoFitInstrumentPrintDataHelper.ToAcousticOptions(acousticProperties);
                // The instrument key for this side comes from the selection support's per-side
                // view and is passed on to the base GetAcousticsData.
                var instrumentKey = this.selectionSupport.Value.Instruments.ToSideable.Value(side);
                acousticData = this.GetAcousticsData(acousticOptions, instrumentKey, instrumentPrintData.IsCustom, locale);
            }

            if (this.selectionSupport.Value.Instruments[side]?.SmartSpeakerModuleData != null)
            {
                acousticData.Items.Add(this.CreateWireLengthDataItem(instrumentPrintData.WireLength, locale));
            }

            if (acousticData.Items.Count() > 0)
            {
                this.instrumentAcoustics.Assign(side, acousticData);
            }
        }

        /// <summary>
        /// The description key is the rationale appended to a fixed prefix. For example, a
        /// rationale value "X" resolves the key "String.Common.Rationale.X".
        /// </summary>
        private void InitializeFittingRationaleData(string rationale, string? locale, HierarchicalUIData instrument)
        {
            instrument.Items.Add(new UIDataItem
            {
                LabelKey = "String.VerifitReport.InstrumentData.FittingRationale.Label",
                Locale = locale,
                Description = this.stringResolver.Value.GetString("String.Common.Rationale." + rationale),
            });
        }

        /// <summary>
        /// The program row is fixed text: the resolved names of program slot 1 and the general PTM
        /// template, joined by ", ". It does not depend on the instrument's print data.
        /// </summary>
        private void InitializeProgramSelected(string? locale, HierarchicalUIData instrument)
        {
            var programSlot1 = this.stringResolver.Value.GetString("String.Common.ProgramSlot.Program1", locale);
            var ptmProgram = this.stringResolver.Value.GetString("String.Common.Program.PTM.Template.General", locale);
            var programSelected = programSlot1 + ", " + ptmProgram;

            instrument.Items.Add(new UIDataItem
            {
                LabelKey = "String.TinnitusGuideReport.MaximumWearingTime.TableHeaders.Program",
                Locale = locale,
                Description = programSelected,
            });
        }

        /// <summary>
        /// A null or empty receiver serial is shown as the localized not-present text instead of a
        /// blank.
        /// </summary>
        private void InitializeReceiverSerialNumberData(string receiverSerialNumber, string? locale, HierarchicalUIData instrument)
        {
            var data = new UIDataItem
            {
                LabelKey = "String.ClientReport.InstrumentData.SmartSpeakerModule.SerialNumber.Label",
                Locale = locale,
                Description = !string.IsNullOrEmpty(receiverSerialNumber) ?
                                receiverSerialNumber :
                                this.stringResolver.Value.GetString("String.Common.SmartSpeakerModule.SerialNumber.NotPresent", locale),
            };

            instrument.Items.Add(data);
        }

        /// <summary>
        /// A non-empty battery size is translated to its display name through InstrumentNameHelper;
        /// a null or empty one shows the not-present text.
        /// </summary>
        private void InitializeBatteryData(string? battery, string? locale, HierarchicalUIData instrument, InstrumentNameHelper instrumentNameHelper)
        {
            var data = new UIDataItem
            {
                LabelKey = "String.ClientReport.InstrumentData.BatterySize.Label",
                Locale = locale,
                Description = !string.IsNullOrEmpty(battery) ?
                                instrumentNameHelper.GetBatteryName(battery, locale) :
                                this.stringResolver.Value.GetString("String.Common.BatterySize.NotPresent", locale),
            };

            instrument.Items.Add(data);
        }

        /// <summary>
        /// A non-empty serial is formatted by the selection support for display; a null or empty
        /// one shows the not-present text.
        /// </summary>
        private void InitializeSerialNumberData(string? serialNumber, string? locale, HierarchicalUIData instrument)
        {
            var data = new UIDataItem
            {
                LabelKey = "String.ClientReport.InstrumentData.SerialNumber.Label",
                Locale = locale,
                Description = !string.IsNullOrEmpty(serialNumber) ?
                                this.selectionSupport.Value.SerialNumberForDisplay(serialNumber!) :
                                this.stringResolver.Value.GetString("String.Common.SerialNumber.NotPresent", locale),
            };

            instrument.Items.Add(data);
        }

        /// <summary>
        /// The not-present text is resolved before the call and passed to ToFriendlyString together
        /// with the wire length.
        /// </summary>
        private UIDataItem CreateWireLengthDataItem(WireLength wireLength, string? locale)
        {
            return new UIDataItem
            {
                LabelKey = "String.ClientReport.InstrumentData.SmartSpeakerModule.WireLength.Label",
                Locale = locale,
                Description = wireLength.ToFriendlyString(this.stringResolver.Value.GetString("String.Common.SmartSpeakerModule.WireLength.NotPresent", locale)),
            };
        }

        /// <summary>
        /// A null or empty feature array returns early and leaves the side without a REM block.
        /// Otherwise features are ordered by name using the "AutoFitReportRemFeatures" sort key and
        /// shown as AutoFitRemFeature items, so the order and item type match the AutoFit report.
        /// </summary>
        private void InitializeRemSettingsData(string? locale, PrintRemFeature[]? values, StrictSide side)
        {
            if (values.IsNullOrEmpty())
            {
                return;
            }

            var featureData = new HierarchicalUIData
            {
                LabelKey = "String.VerifitReport.RemSettings",
                Locale = locale,
            };

            foreach (var item in this.SortingService.Value.Sort("AutoFitReportRemFeatures", values, feature => feature.Name))
            {
                featureData.Items.Add(new AutoFitRemFeature(this.noiseSuppressionSupport, item.Name, item.Value, locale));
            }

            this.remFeatures.Assign(side, featureData);
        }

        /// <summary>
        /// Only a label is set; the RECD content itself comes from the per-side groups and grids.
        /// </summary>
        private void InitializeRecdHeader(string? locale)
        {
            this.RecdInformation = new UIDataItem
            {
                LabelKey = "String.VerifitReport.Recd.Label",
                Locale = locale,
            };
        }

        /// <summary>
        /// Builds one ear's RECD setup summary. The header formats the localized source name into a
        /// header pattern, followed by rows for source, RECD type and earpiece. A null setup adds
        /// nothing for that side.
        /// </summary>
        private void InitializeRecdInformation(string? locale, VerifitRECD? setup, StrictSide side)
        {
            if (setup == null)
            {
                return;
            }

            var recdTableLabel = new ClientReportGridData
            {
                Label = string.Format(
                    this.CurrentCulture,
                    this.stringResolver.Value.GetString("String.VerifitReport.Recd.Header.Format(RecdOrigin)"),
                    this.stringResolver.Value.GetString("String.Verifit.Setup.RECDSource." + setup.Source + ".Label", locale)),
                Locale = locale,
            };

            // The source row stores a DescriptionKey plus locale instead of resolved text, unlike
            // the header above, which resolves the same key immediately.
            recdTableLabel.Items.Add(new UIDataItem
            {
                Locale = locale,
                LabelKey = "String.VerifitReport.Recd.Source.Label",
                DescriptionKey = "String.Verifit.Setup.RECDSource." + setup.Source + ".Label",
            });

            recdTableLabel.Items.Add(new UIDataItem
            {
                Locale = locale,
                LabelKey = "String.VerifitReport.Recd.RecdType.Label",
                Description = setup.RecdType,
            });

            recdTableLabel.Items.Add(new UIDataItem
            {
                Locale = locale,
                LabelKey = "String.VerifitReport.Recd.Earpiece.Label",
                Description = setup.Earpiece,
            });

            this.recdInformationGrouped.Assign(side, recdTableLabel);
        }

        /// <summary>
        /// Returns early without MeasurementSetups, so in that case no aided entry is ever created
        /// and Measurements stays empty.
        /// </summary>
        private void InitializeMeasurements(string? locale, VerifitPrintData? printData, StrictSide side)
        {
            if (printData?.MeasurementSetups == null)
            {
                return;
            }

            if (this.aidedMeasurement == null)
            {
                var label = "String.VerifitReport.Measurement.Aided.Label";
                this.aidedMeasurement = new VerifitReportMeasurement(label) { Locale = locale };
                this.measurements.Add(this.aidedMeasurement);
            }

            // Value(side) can give a null setup for an ear. ComposeAidedMeasurementData still
            // assigns a data block for that side, with only the graph and no rows.
            this.ComposeAidedMeasurementData(this.aidedMeasurement, printData.MeasurementSetups.Value(side), locale, side);
        }

        private void ComposeAidedMeasurementData(VerifitReportMeasurement measurement, VerifitMeasurementSetup setup, string? locale, StrictSide side)
        {
            // Each side's block is tied to the "ClfsPrintGraph" view for that ear and program slot
            // 1, the same single program shown in the instrument block.
            var measurementData = new VerifitReportMeasurementData(new GraphName("ClfsPrintGraph", side, ProgramSlot.Program1).View);

            if (setup != null)
            {
                // The measurement date is nullable; a missing date prints as an empty string
                // instead of a formatted value.
                var measurementDate = setup.MeasurementDate;
                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.Date.Label",
                    Locale = locale,
                    Description = measurementDate?.ToString(this.CurrentCulture?.DateTimeFormat.ShortDatePattern, this.CurrentCulture) ?? string.Empty,
                });

                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.Signal.Label",
                    Locale = locale,
                    Description = setup.MeasurementSignal,
                });

                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.Rationale.Label",
                    Locale = locale,
                    Description = setup.RemSystemRationale,
                });

                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.System.Label",
                    Locale = locale,
                    Description = setup.MeasurementSystem,
                });

                // The target source row is fixed to the resolved external-target text and does not
                // read anything from the setup.
                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.TargetSource.Label",
                    Locale = locale,
                    Description = this.stringResolver.Value.GetString("String.VerifitReport.Measurement.TargetSource.External.Label", locale),
                });

                measurementData.Items.Add(new UIDataItem
                {
                    LabelKey = "String.VerifitReport.Measurement.MeasurementMode.Label",
                    Locale = locale,
                    Description = setup.VerifitMode,
                });
            }

            // The block is assigned whether or not the setup was null, overwriting any earlier
            // value for this side.
            measurement.MeasurementData.Assign(side, measurementData);
        }

        /// <summary>
        /// Builds one ear's RECD grid. The header row has one column per entry in
        /// AudiologicalConstants.Frequencies, and a single data row is matched to those columns by
        /// integer frequency. A RECD with no spectrum adds nothing for the side.
        /// </summary>
        private void InitializeRealEarData(StrictSide side, VerifitRECD? recdData, string? locale)
        {
            if (recdData?.Spectrum == null)
            {
                return;
            }

            var recdTable = new ClientReportGridData
            {
                Label = string.Format(
                    this.CurrentCulture,
                    this.stringResolver.Value.GetString("String.VerifitReport.Recd.Header.Format(RecdOrigin)", locale),
                    this.stringResolver.Value.GetString("String.Verifit.Setup.RECDSource." + recdData!.Source + ".Label", locale)),
            };

            recdTable.Headers = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.RecdReug.Frequency.Header",
                Locale = locale,
            };

            // Column labels come from resource keys built from the integer frequency. For example,
            // 1000 Hz gives "String.Common.Frequency.1000".
            recdTable.Headers.Items.AddRange(AudiologicalConstants.Frequencies.Select(frequency => new UIDataItem
            {
                LabelKey = "String.Common.Frequency." + ((int)frequency).ToString(),
                Locale = locale,
            }));

            var recdFrequency = new HierarchicalUIData
            {
                LabelKey = "String.ClientReport.RecdReug.Recd.Header",
                Locale = locale,
            };

            var recdDictionary = new Dictionary<int, string>();
            var spectrum = recdData!.Spectrum;
            if (spectrum != null)
            {
                // The loop walks Frequencies and indexes Values with the same position, so Values
                // must be at least as long as Frequencies.
                for (var i = 0; i < spectrum.Frequencies.Length; i++)
                {
                    // Values use banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4, and are
                    // then formatted for the culture. A repeated frequency keeps the last value.
                    // Casting to int lets 1000.0 match the 1000 column.
                    recdDictionary[(int)spectrum.Frequencies[i]] = Math.Round(spectrum.Values[i], MidpointRounding.ToEven).ToString(this.CurrentCulture);
                }

                // Frequencies with no measured value get an empty label, which keeps the data row
                // aligned with the header. For example, a spectrum at 500 and 1000 only leaves
                // every other column blank.
                recdFrequency.Items.AddRange(AudiologicalConstants.Frequencies.Select(frequency => new UIDataItem
                {
                    Label = recdDictionary.ContainsKey((int)frequency) ? recdDictionary[(int)frequency] : string.Empty,
                    Locale = locale,
                }));

                recdTable.Items.Add(recdFrequency);
            }

            this.realEarData.Assign(side, recdTable);
        }

        private void InitializeSiiGridData(SiiPrintDataFactory siiFactory, StrictSide side)
        {
            // The factory builds the SII grid for the side, and its result is assigned as returned
            // without any check here.
            ClientReportGridData siiData = siiFactory.Create(side);
            this.siiGridData.Assign(side, siiData);
        }
    }
}
