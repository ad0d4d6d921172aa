/*
 * Extends the fast data view report with CROS handling. Initialize lets the base build the report,
 * then asks the CROS support for the receiver side of the current fitting session. If a side comes
 * back, it fills fixed transmitter instrument and button entries for the side opposite the
 * receiver. Noise suppression data is also skipped for any program slot that is a CROS receiver in
 * CROS mode. Three injected Lazy services are kept in fields for this work and are resolved only
 * when their Value is first read.
 */
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometry;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
// using Galmeria.Phoenix.Application.BusinessTierFacade.Measurements.Subpathways;
using System;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;

namespace Galmeria.Phoenix.GenieViews.FastDataViewReport
{
    [Export(typeof(FastDataViewReportGenieViewModel))]
    public class FastDataViewReportGenieViewModel : FastDataViewReportViewModel
    {
        /// <summary>
        /// These fields exist because the CROS lookups below call the services directly.
        /// crosSupport is not passed to the base at all.
        /// </summary>
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ICROSSupport> crosSupport;

        [ImportingConstructor]
        public FastDataViewReportGenieViewModel(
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
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IClfsManager> clfsManager,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<ICROSSupport> crosSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles
            )
            :base(viewModelSupport, clientManager, clinicalDataManager, instrumentSelectionManager, sessionManager, selectionSupport, fittingSupport, temporarySessionManager, trimmerManager, acousticsManager, programManager, feedbackLimitManager, frequencyLoweringTrimmerHelper, sortingService, stringResolver, displayDateTimeProvider, programInfoProvider, localControlsSupport, tinnitusSupport, clfsManager, autoFitManager, noiseSuppressionSupport, featureToggles)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.fittingSupport = fittingSupport;
            this.crosSupport = crosSupport;
        }

        public override void Initialize(object state, string locale)
        {
            // Base initialization runs first, so the CROS entries are assigned after whatever the
            // base has built in Instruments, InstrumentsBasicData and Buttons.
            base.Initialize(state, locale);

            StrictSide? crosReceiverSide = CROSReceiverSideIfEnabled();
            // No value means CROS is not in use for this session, and the report is left as the
            // base built it.
            if (crosReceiverSide.HasValue)
            {
                // The receiver side is flipped because the entries built below are labelled as the
                // CROS transmitter, which belongs on the side returned by Flip.
                StrictSide oppositeSide = crosReceiverSide.Value.Flip();
                InitializeCrosInstrumentData(oppositeSide, locale);
            }
        }

        /// <summary>
        /// Leaves noise suppression data out for a program slot that CROS support reports as a CROS
        /// receiver in CROS mode. Every other slot goes through the base unchanged.
        /// </summary>
        protected override void CreateNoiseSuppressionData(ProgramSlot programSlot, Trimmer[] trimmers, FastDataViewReportProgram sideProgram, string locale)
        {
            // The session id here comes from fittingSupport, while the receiver-side lookup uses
            // the base FittingSessionId.
            if (!crosSupport.Value.IsCrosReceiverAndCrosMode(fittingSupport.Value.SessionId, programSlot))
            {
                base.CreateNoiseSuppressionData(programSlot, trimmers, sideProgram, locale);
            }
        }

        /// <summary>
        /// Takes a snapshot of the selected instruments for the fitting session and lets CROS
        /// support decide the receiver side. Initialize treats a null result as nothing to add.
        /// </summary>
        private StrictSide? CROSReceiverSideIfEnabled()
        {
            Sideable<InstrumentKey> instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(FittingSessionId);
            return crosSupport.Value.GetCrosReceiverSideIfEnabled(FittingSessionId, instruments);
        }

        /// <summary>
        /// Builds the transmitter entries from fixed resource keys, not from the selected
        /// instruments, and assigns them to the given side.
        /// </summary>
        private void InitializeCrosInstrumentData(StrictSide strictSide, string locale)
        {
            string crosTransmitterKey = "String.ClientReport.InstrumentData.CrosTransmitter";

            // Both headers share the transmitter label. They end up differing only in that
            // instrumentInfo also receives the button group.
            HierarchicalUIData instrumentInfo = new HierarchicalUIData { LabelKey = crosTransmitterKey, Locale = locale };
            HierarchicalUIData instrumentBasicInfo = new HierarchicalUIData { LabelKey = crosTransmitterKey, Locale = locale };

            UIDataItem miniRiteT = new UIDataItem { LabelKey = "String.HIPC.Style.MiniRiteT", Locale = locale, DescriptionKey = "String.HIPC.BatterySize.Size312" };
            // The same item object goes into both lists, so a later change to it shows in both.
            instrumentInfo.Items.Add(miniRiteT);
            instrumentBasicInfo.Items.Add(miniRiteT);

            UIDataItem miniRiteTRcPlus = new UIDataItem { LabelKey = "String.HIPC.Style.MiniRiteTRc", Locale = locale, DescriptionKey = "String.HIPC.BatterySize.Size312Plus" };
            instrumentInfo.Items.Add(miniRiteTRcPlus);
            instrumentBasicInfo.Items.Add(miniRiteTRcPlus);

            HierarchicalUIData buttonData = new HierarchicalUIData { LabelKey = "String.Reports.InstrumentData.CrosButtons.Header", Locale = locale };
            // Both buttons use the same On description key.
            UIDataItem volumeControlData = new UIDataItem { LabelKey = "String.Reports.InstrumentData.VC.Label", Locale = locale, DescriptionKey = "String.Reports.On.Label" };
            buttonData.Items.Add(volumeControlData);
            UIDataItem muteShutdownData = new UIDataItem { LabelKey = "String.Reports.InstrumentData.MuteOrShutdown.Label", Locale = locale, DescriptionKey = "String.Reports.On.Label" };
            buttonData.Items.Add(muteShutdownData);
            instrumentInfo.Items.Add(buttonData);

            // Only the strictSide slot of each of the three collections is assigned here.
            Buttons.Assign(strictSide, buttonData);
            Instruments.Assign(strictSide, instrumentInfo);
            InstrumentsBasicData.Assign(strictSide, instrumentBasicInfo);
        }
    }
}
