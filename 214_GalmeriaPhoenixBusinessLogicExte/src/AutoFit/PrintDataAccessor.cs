/*
 * Keeps per-side printable measurement records on the clinical patient: AutoFitPrintData for the
 * InsertionGain procedure and SpeechmappingPrintData for Speechmapping. CreatePrintDataSnapshot
 * builds one side's record and parks it in AutoFitManagerState. It draws on temporary-session
 * graph data, the REM connection, the instrument selection and the injected providers. The Save
 * methods then copy chosen parts of that record into the live one. CreateInitialPrintDataSnapshot
 * moves the live records aside and clears them, and RestorePrintData rebuilds a side from that
 * copy; without the parked snapshots, the Save methods return early and RestorePrintData writes a
 * record holding only program and rationale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.ArcusConnection.RemConfiguration;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.AutoFitPrintData;
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    /// <summary>
    /// Exported as a singleton, so one instance serves every session; this class's own fields hold
    /// only lazily resolved services, and per-session data is read from and written to the
    /// SessionData argument of each call.
    /// </summary>
    [Export(typeof(IPrintDataAccessor), IsSingleton=true)]
    internal class PrintDataAccessor : CommonDataAccessor, IPrintDataAccessor
    {
        /// <summary>
        /// Supplies AutoFitRemFeatures for both kinds of snapshot; like the other Lazy fields, its
        /// service is resolved on first .Value access inside the snapshot methods, not at
        /// construction.
        /// </summary>
        private readonly Lazy<IRemFeaturesProvider> remSettingsSnapshotProvider;
        /// <summary>
        /// Gives the acoustic options recorded in both snapshot kinds, looked up from the side's
        /// instrument selection.
        /// </summary>
        private readonly Lazy<IInstrumentPrintDataProvider> instrumentPrintDataProvider;
        /// <summary>
        /// Computes the calculated insertion-gain curves that GetInsertionGain stores as the
        /// AfterAdjustment and Manual arrays of a Reag snapshot.
        /// </summary>
        private readonly Lazy<IResponseEngine> responseEngine;
        /// <summary>
        /// Together with queryVariabilityModel this yields SupportedNoiseSuppression: this service
        /// gives the device generation, the other the variant for the noise suppression control
        /// key.
        /// </summary>
        private readonly Lazy<IQueryHipcModel> queryHipcModel;
        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;

        /// <summary>
        /// Both storages go to the base class, which resolves the REM connection through
        /// GetSessionDataFromRemSession; logging is optional and may stay null.
        /// </summary>
        [ImportingConstructor]
        public PrintDataAccessor(
            Lazy<IRemConnectionStorage> remConnectionStorage, 
            Lazy<IMediumConnectionStorage> mediumConnectionStorage, 
            Lazy<IRemFeaturesProvider> remSettingsSnapshotProvider,
            Lazy<IInstrumentPrintDataProvider> instrumentPrintDataProvider,
            Lazy<IResponseEngine> responseEngine,
            Lazy<IQueryHipcModel> queryHipcModel,
            Lazy<IQueryVariabilityModel> queryVariabilityModel,
            [Instance(IsOptional = true)] ILogging<PrintDataAccessor> logging = null)
            : base(remConnectionStorage, mediumConnectionStorage, logging)
        {
            this.remSettingsSnapshotProvider = remSettingsSnapshotProvider;
            this.instrumentPrintDataProvider = instrumentPrintDataProvider;
            this.responseEngine = responseEngine;
            this.queryHipcModel = queryHipcModel;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        /// <summary>
        /// Copies the initial reug measurement into print data for sides
        /// without a done unaided measurement
        /// </summary>
        /// <param name="sessionData">Session data</param>
        public void SetReugForPrint(SessionData sessionData, params StrictSide[] sides)
        {
            // Runs before the loop so both sides have a record with current program and rationale;
            // the Value(side) writes below rely on it being non-null, and it throws
            // InvalidOperationException if the session has no REM connection.
            InitializeAutoFitPrintData(sessionData);
            foreach (var side in sides)
            {
                // A side whose unaided measurement is already done keeps its Reug print values;
                // only the remaining requested sides get the initial Reug copied in.
                if (!IsUnaidedMeasurementDone(sessionData).Value(side))
                {
                    // Graph data is read for each side; it holds both the initial Reug values and
                    // their dates per side.
                    var graphData = GetTemporarySession<AutoFitGraphData>(sessionData);

                    sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REUGDate = graphData.ReugDate.Value(side);
                    sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REUGMeasurement = graphData.ReugInitial.Value(side);
                    // An empty signal type marks this copied initial Reug, unlike
                    // SaveReugToPrintData, which records White for a fresh measurement.
                    sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).ReugSignalType = string.Empty;
                }
            }
        }


        /// <summary>
        /// Remove auto measurements from print data
        /// </summary>
        public void RemoveAutomaticMeasurementsFromPrintData(SessionData sessionData, IEnumerable<StrictSide> sides)
        {
            // Only InsertionGain and Speechmapping do anything here; any other procedure leaves
            // print data untouched, whereas CreatePrintDataSnapshot throws for it.
            var procedure = GetRemProcedure(sessionData);
            if (RemProcedure.InsertionGain == procedure)
            {
                RemoveAutomaticReagFromPrintData(sessionData, sides);
            }

            if (RemProcedure.Speechmapping == procedure)
            {
                RemoveSpeechmappingFromPrintData(sessionData, sides);
            }
        }

        /// <summary>
        /// Save Reug data to print data 
        /// </summary>
        public void SaveReugToPrintData(SessionData sessionData, Sideable<RemData> remData)
        {
            // Writes only the sides present in remData; a side absent from it keeps its previous
            // Reug values.
            InitializeAutoFitPrintData(sessionData);
            foreach (var side in remData.StrictSides())
            {
                // Reug is the output spectrum minus the input spectrum at each frequency: output
                // values 90 and 95 with input values 65 and 70 give 25 and 25. The two frequency
                // arrays must be equally long or SpectrumSubstract throws.
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REUGMeasurement =
                    SpectrumSubstract(remData.Value(side).OutputSpectrum, remData.Value(side).InputSpectrum);
                // The date is the local time at which the data is saved here.
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REUGDate = DateTime.Now;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).ReugSignalType = StimuliType.White.ToString();
            }
        }

        /// <summary>
        /// Save Reag data to print data
        /// </summary>
        public void SaveReagToPrintData(
            SessionData sessionData,
            StrictSide side,
            Dictionary<int, Spectrum> insertionTargetSpectrums,
            Dictionary<int, Spectrum> inSituTargetSpectrums,
            bool applyMeasurement, bool applyManualMeasurement, bool isManualMeasurementSelected)
        {
            // Runs before the snapshot check, so even when no snapshot exists for the side the
            // live record is created and its program and rationale refreshed.
            InitializeAutoFitPrintData(sessionData);

            var currentPrintData = sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side);
            // The snapshot must have been made by CreatePrintDataSnapshot for this side; the live
            // record is filled only from it, never from the graph directly.
            var snapshotPrintData = GetTemporarySession<AutoFitManagerState>(sessionData)
                .AutoFitPrintDataSnapshot.Value(side);

            // With no snapshot nothing further is written, not even IsManualMeasurementSelected.
            if (snapshotPrintData == null)
            {
                return;
            }

            // We take the snapshot isManualMeasurementDone as it is visible to the clinicalPatient and does not save the potential indoor manual measurement.
            var isManualMeasurementDone = snapshotPrintData.IsManualMeasurementDone;

            // Automatic results are copied only on request; when applyMeasurement is false the
            // live record keeps its earlier automatic values.
            if (applyMeasurement)
            {
                currentPrintData.REAGMeasuredHighInput = snapshotPrintData.REAGMeasuredHighInput;
                currentPrintData.REAGMeasuredInput = snapshotPrintData.REAGMeasuredInput;
                currentPrintData.REAGMeasuredLowInput = snapshotPrintData.REAGMeasuredLowInput;
                currentPrintData.REAGMeasuredHighOutput = snapshotPrintData.REAGMeasuredHighOutput;
                currentPrintData.REAGMeasuredOutput = snapshotPrintData.REAGMeasuredOutput;
                currentPrintData.REAGMeasuredLowOutput = snapshotPrintData.REAGMeasuredLowOutput;
                currentPrintData.REAGInputLevel = snapshotPrintData.REAGInputLevel;
                currentPrintData.REAGInputLevelLow = snapshotPrintData.REAGInputLevelLow;
                currentPrintData.REAGInputLevelHigh = snapshotPrintData.REAGInputLevelHigh;
                // A null AfterAdjustment in the snapshot leaves the live array as it was rather
                // than clearing it; otherwise a new array is allocated and filled with each
                // element's Copy(), so the live record does not hold the snapshot's array
                // instance.
                if (snapshotPrintData.AfterAdjustment != null)
                {
                    currentPrintData.AfterAdjustment = new AutoFitSpectrum[snapshotPrintData.AfterAdjustment.Length];
                    for (var i = 0; i < snapshotPrintData.AfterAdjustment.Length; i++)
                    {
                        currentPrintData.AfterAdjustment[i] = snapshotPrintData.AfterAdjustment[i].Copy();
                    }
                }
            }

            // Manual results need both the request and the snapshot's flag; with
            // applyManualMeasurement true but no manual measurement done in the snapshot, the
            // manual fields stay unchanged.
            if (applyManualMeasurement && isManualMeasurementDone)
            {
                currentPrintData.REAGManualMeasuredHighInput = snapshotPrintData.REAGManualMeasuredHighInput;
                currentPrintData.REAGManualMeasuredInput = snapshotPrintData.REAGManualMeasuredInput;
                currentPrintData.REAGManualMeasuredLowInput = snapshotPrintData.REAGManualMeasuredLowInput;
                currentPrintData.REAGManualMeasuredHighOutput = snapshotPrintData.REAGManualMeasuredHighOutput;
                currentPrintData.REAGManualMeasuredOutput = snapshotPrintData.REAGManualMeasuredOutput;
                currentPrintData.REAGManualMeasuredLowOutput = snapshotPrintData.REAGManualMeasuredLowOutput;
                currentPrintData.REAGManualInputLevel = snapshotPrintData.REAGManualInputLevel;
                currentPrintData.REAGManualInputLevelLow = snapshotPrintData.REAGManualInputLevelLow;
                currentPrintData.REAGManualInputLevelHigh = snapshotPrintData.REAGManualInputLevelHigh;
                if (snapshotPrintData.Manual != null)
                {
                    currentPrintData.Manual = new AutoFitSpectrum[snapshotPrintData.Manual.Length];
                    for (var i = 0; i < snapshotPrintData.Manual.Length; i++)
                    {
                        currentPrintData.Manual[i] = snapshotPrintData.Manual[i].Copy();
                    }
                }
            }

            // && binds tighter than ||, so targets are written exactly when one of the two blocks
            // above applied data.
            if (applyManualMeasurement && isManualMeasurementDone || applyMeasurement)
            {
                currentPrintData.REAGSignalType = StimuliType.Speech;
                //Insertion target
                currentPrintData.REAGTargetLow = insertionTargetSpectrums.Count == 0 ? new Spectrum() : insertionTargetSpectrums[GetLowInputLevel(sessionData)];
                currentPrintData.REAGTarget = insertionTargetSpectrums.Count == 0 ? new Spectrum() : insertionTargetSpectrums[GetNormalInputLevel()];
                currentPrintData.REAGTargetHigh = insertionTargetSpectrums.Count == 0 ? new Spectrum() : insertionTargetSpectrums[GetHighInputLevel(sessionData)];
                //INSITU target
                currentPrintData.REAGTargetResponseLow = inSituTargetSpectrums.Count == 0 ? new Spectrum() : inSituTargetSpectrums[GetLowInputLevel(sessionData)];
                currentPrintData.REAGTargetResponse = inSituTargetSpectrums.Count == 0 ? new Spectrum() : inSituTargetSpectrums[GetNormalInputLevel()];
                currentPrintData.REAGTargetResponseHigh = inSituTargetSpectrums.Count == 0 ? new Spectrum() : inSituTargetSpectrums[GetHighInputLevel(sessionData)];
            }

            // Unlike the target block, isManualMeasurementDone alone is enough here: with both
            // apply flags false and the snapshot showing a manual measurement, device data is
            // refreshed while no targets or measurements are written.
            if (applyManualMeasurement || isManualMeasurementDone || applyMeasurement)
            {
                currentPrintData.MeasurementSystem = snapshotPrintData.MeasurementSystem;
                currentPrintData.SerialNumber = snapshotPrintData.SerialNumber;
                currentPrintData.ReceiverSerialNumber = snapshotPrintData.ReceiverSerialNumber;
                currentPrintData.FamilyName = snapshotPrintData.FamilyName;
                currentPrintData.Style = snapshotPrintData.Style;
                currentPrintData.FittingLevel = snapshotPrintData.FittingLevel;
                currentPrintData.BatterySize = snapshotPrintData.BatterySize;
                
                currentPrintData.AutoFitRemFeatures = snapshotPrintData.AutoFitRemFeatures;
                currentPrintData.AcousticOptions = snapshotPrintData.AcousticOptions;
                currentPrintData.WireLength = snapshotPrintData.WireLength;
                currentPrintData.IsSmartSpeakerModuleSupported = snapshotPrintData.IsSmartSpeakerModuleSupported;
                currentPrintData.IsCustom = snapshotPrintData.IsCustom;
                currentPrintData.SupportedNoiseSuppression = snapshotPrintData.SupportedNoiseSuppression;
                currentPrintData.IsDemoFlexInstrument = snapshotPrintData.IsDemoFlexInstrument;
            }
            
            // The done flag follows the snapshot only when manual data is applied; the earlier
            // blocks never write it.
            if (applyManualMeasurement)
            {
                currentPrintData.IsManualMeasurementDone = snapshotPrintData.IsManualMeasurementDone;
            }
            
            // Always written once a snapshot exists, whatever the apply flags are.
            currentPrintData.IsManualMeasurementSelected = isManualMeasurementSelected;
        }

        /// <summary>
        /// Save Speechmapping data to print data 
        /// </summary>
        public void SaveSpeechmappingToPrintData(SessionData sessionData, StrictSide side, Spectrum htlSpectrum, Spectrum uclSpectrum)
        {
            // Read before initialization and possibly null; it is only dereferenced behind a null
            // check or a null-conditional operator below.
            var currentGraphState = GetTemporarySession<AutoFitGraphData>(sessionData);
            // Guarantees the side's live record exists before the next line reads it.
            InitializeSpeechmappingPrintData(sessionData);
            var currentPrintData = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Value(side);
            var printSpectrums = new List<AutoFitSpectrum>();
            // Graph curves, then HTL and UCL, go to the front of the list; without AfterAdjustment
            // in the graph state these three groups are left out and only the snapshot entries
            // remain.
            if (currentGraphState?.AfterAdjustment != null)
            {
                printSpectrums.AddRange(CreateSpeechmappingPrintSpectrums(side, htlSpectrum, uclSpectrum, currentGraphState).ToList());
            }

            var state = GetTemporarySession<AutoFitManagerState>(sessionData);
            var snapshotPrintData = state.SpeechmappingPrintDataSnapshot.Value(side);
            // Returning here leaves the live record with only the program and rationale refresh
            // done by initialization.
            if (snapshotPrintData == null || state.RemModuleConfiguration == null)
            {
                return;
            }

            // Sii measurements are copied from graph state only for a non-standalone module; in
            // standalone mode the live value is left as it was.
            if (!state.RemModuleConfiguration.IsStandalone)
            {
                currentPrintData.SiiMeasurements = PrintDataHelper.CopySiiMeasurements(currentGraphState?.SiiMeasurement);
            }

            // Snapshot entries, such as the targets collected by
            // CreateSpeechmappingPrintDataSnapshot, follow the graph spectra.
            printSpectrums.AddRange(snapshotPrintData.AidedMeasurements);
            currentPrintData.AidedSignalType = snapshotPrintData.AidedSignalType;
            currentPrintData.AidedMeasurementDate = snapshotPrintData.AidedMeasurementDate;
            // Replaces the whole aided list, so earlier live entries survive only if they were
            // already part of the snapshot.
            currentPrintData.AidedMeasurements = printSpectrums.ToArray();
            currentPrintData.MeasurementSystem = snapshotPrintData.MeasurementSystem;
            currentPrintData.SerialNumber = snapshotPrintData.SerialNumber;
            currentPrintData.ReceiverSerialNumber = snapshotPrintData.ReceiverSerialNumber;
            currentPrintData.FamilyName = snapshotPrintData.FamilyName;
            currentPrintData.Style = snapshotPrintData.Style;
            currentPrintData.FittingLevel = snapshotPrintData.FittingLevel;
            currentPrintData.BatterySize = snapshotPrintData.BatterySize;
            currentPrintData.AutoFitRemFeatures = snapshotPrintData.AutoFitRemFeatures;
            currentPrintData.IsManualTrimmingDone = snapshotPrintData.IsManualTrimmingDone;
            currentPrintData.AutoFitRationale = snapshotPrintData.AutoFitRationale;
            
            currentPrintData.AcousticOptions = snapshotPrintData.AcousticOptions;
            currentPrintData.WireLength = snapshotPrintData.WireLength;
            currentPrintData.IsSmartSpeakerModuleSupported = snapshotPrintData.IsSmartSpeakerModuleSupported;
            currentPrintData.IsCustom = snapshotPrintData.IsCustom;
            currentPrintData.SupportedNoiseSuppression = snapshotPrintData.SupportedNoiseSuppression;
            currentPrintData.IsDemoFlexInstrument = snapshotPrintData.IsDemoFlexInstrument;
        }

        /// <summary>
        /// Reads the procedure straight from AutoFitManagerState, copies the current records into
        /// the initial snapshot and then nulls the live records; a missing record or side leaves
        /// that snapshot side null.
        /// </summary>
        public void CreateInitialPrintDataSnapshot(SessionData sessionData)
        {
            var state = GetTemporarySession<AutoFitManagerState>(sessionData);
            var procedure = state.RemProcedure;
            if (procedure == RemProcedure.InsertionGain)
            {
                state.AutoFitInitialPrintDataSnapshot.Left = sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Left?.Copy();
                state.AutoFitInitialPrintDataSnapshot.Right = sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Right?.Copy();
                // From here the live InsertionGain print data is absent until
                // InitializeAutoFitPrintData or RestorePrintData rebuilds it.
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData = null;
            }

            if (procedure == RemProcedure.Speechmapping)
            {
                state.SpeechmappingInitialPrintDataSnapshot.Left = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData?.Left?.Copy();
                state.SpeechmappingInitialPrintDataSnapshot.Right = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData?.Right?.Copy();
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData = null;
            }
        }

        /// <summary>
        /// Restores one side from the initial snapshot taken by CreateInitialPrintDataSnapshot;
        /// procedures other than the two below do nothing.
        /// </summary>
        public void RestorePrintData(SessionData sessionData, StrictSide side)
        {
            var state = GetTemporarySession<AutoFitManagerState>(sessionData);
            var procedure = GetRemProcedure(sessionData);
            if (procedure == RemProcedure.InsertionGain)
            {
                RestoreInitialAutoFitPrintData(sessionData, side, state);
            }
            if (procedure == RemProcedure.Speechmapping)
            {
                RestoreInitialSpeechmappingPrintData(sessionData, side, state);
            }
        }

        /// <summary>
        /// Builds the parked snapshot for one side according to the current procedure; the Save
        /// methods read it afterwards.
        /// </summary>
        public void CreatePrintDataSnapshot(SessionData sessionData, StrictSide side)
        {
            var procedure = GetRemProcedure(sessionData);
            switch (procedure)
            {
                case RemProcedure.InsertionGain: CreateReagPrintDataSnapshot(sessionData, side); break;
                case RemProcedure.Speechmapping: CreateSpeechmappingPrintDataSnapshot(sessionData, side); break;
                // Unlike the other dispatching methods, an unsupported procedure here is an error
                // rather than a no-op.
                default: throw new NotSupportedException("Not supported REM procedure was selected");
            }
        }

        /// <summary>
        /// Assembles a complete Reag record for one side and stores it as that side's
        /// AutoFitPrintDataSnapshot, replacing any earlier one; SaveReagToPrintData copies from it
        /// later.
        /// </summary>
        private void CreateReagPrintDataSnapshot(SessionData sessionData, StrictSide side)
        {
            // The identity selector returns the connection itself; a session without a REM
            // connection throws InvalidOperationException.
            var connection = GetSessionDataFromRemSession(sessionData.SessionId,
                s => s,
                () => throw new InvalidOperationException("No session found with id " + sessionData.SessionId)
                );
            // The manual flag is frozen into the snapshot here, and SaveReagToPrintData relies on
            // this stored value rather than the live state.
            var isAidedManualMeasurementDone = IsAidedManualMeasurementDone(sessionData).Value(side);
            var graphState = GetTemporarySession<AutoFitGraphData>(sessionData);
            var autoFitPrintData = new AutoFitPrintData();
            // Each measured spectrum is the single graph entry matching side, level, input or
            // output and insertion gain; a null AfterAdjustment or no match gives null, and
            // SingleOrDefault throws if more than one entry matches.
            autoFitPrintData.REAGMeasuredHighInput = graphState.AfterAdjustment?.OfSide(side).High().Input().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGMeasuredInput = graphState.AfterAdjustment?.OfSide(side).Normal().Input().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGMeasuredLowInput = graphState.AfterAdjustment?.OfSide(side).Low().Input().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGMeasuredHighOutput = graphState.AfterAdjustment?.OfSide(side).High().Output().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGMeasuredOutput = graphState.AfterAdjustment?.OfSide(side).Normal().Output().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGMeasuredLowOutput = graphState.AfterAdjustment?.OfSide(side).Low().Output().InsertionGain().SingleOrDefault()?.Spectrum;
            // These arrays come from the response engine's calculated curves, not from the graph's
            // measured entries above.
            autoFitPrintData.AfterAdjustment = GetInsertionGain(sessionData, side, CurveType.InsertionGainAfterAdjustment);
            autoFitPrintData.Manual = GetInsertionGain(sessionData, side, CurveType.InsertionGainManual);
            // The normal level comes from the base class without session data, low and high from
            // the session; the manual levels below reuse the same three values.
            autoFitPrintData.REAGInputLevel = GetNormalInputLevel();
            autoFitPrintData.REAGInputLevelLow = GetLowInputLevel(sessionData);
            autoFitPrintData.REAGInputLevelHigh = GetHighInputLevel(sessionData);
            autoFitPrintData.REAGManualMeasuredHighInput = graphState.Manual?.OfSide(side).High().Input().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGManualMeasuredInput = graphState.Manual?.OfSide(side).Normal().Input().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGManualMeasuredLowInput = graphState.Manual?.OfSide(side).Low().Input().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGManualMeasuredHighOutput = graphState.Manual?.OfSide(side).High().Output().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGManualMeasuredOutput = graphState.Manual?.OfSide(side).Normal().Output().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGManualMeasuredLowOutput = graphState.Manual?.OfSide(side).Low().Output().InsertionGain().SingleOrDefault()?.Spectrum;
            autoFitPrintData.REAGManualInputLevel = GetNormalInputLevel();
            autoFitPrintData.REAGManualInputLevelLow = GetLowInputLevel(sessionData);
            autoFitPrintData.REAGManualInputLevelHigh = GetHighInputLevel(sessionData);
            autoFitPrintData.REAGSignalType = StimuliType.Speech;
            autoFitPrintData.MeasurementSystem = connection.ModuleName;
            autoFitPrintData.SerialNumber = connection.SerialNumbers?.Value(side);
            // ReceiverSerialNumber, WireLength and IsSmartSpeakerModuleSupported all hinge on
            // SmartSpeakerModuleData: with no module the serial is null, the wire length Unknown
            // and support false.
            autoFitPrintData.ReceiverSerialNumber = sessionData.InstrumentSelection.Value(side)?.SmartSpeakerModuleData?.SerialNumber;
            autoFitPrintData.FamilyName = connection.FamilyNames?.Value(side);
            autoFitPrintData.Style = connection.Styles?.Value(side);
            autoFitPrintData.FittingLevel = connection.FittingLevels?.Value(side);
            autoFitPrintData.BatterySize = connection.BatterySizes?.Value(side);
            autoFitPrintData.AutoFitRemFeatures = remSettingsSnapshotProvider.Value.GetRemFeatures(sessionData, side);
            autoFitPrintData.AcousticOptions = instrumentPrintDataProvider.Value.GetAcoustics(sessionData.InstrumentSelection.Value(side));
            autoFitPrintData.WireLength = sessionData.InstrumentSelection.Value(side)?.SmartSpeakerModuleData?.WireLength ?? WireLength.Unknown;
            autoFitPrintData.IsSmartSpeakerModuleSupported = sessionData.InstrumentSelection.Value(side)?.SmartSpeakerModuleData != null;
            autoFitPrintData.IsManualMeasurementDone = isAidedManualMeasurementDone;
            autoFitPrintData.IsCustom = sessionData.InstrumentSelection.Value(side)?.InstrumentKey?.IsCustom() ?? false;
            // For a side with an instrument selection, the generation from the version information
            // (null when none is found) and the variability variant for the noise suppression key
            // are combined by GetSupportedNoiseSuppressionVariantFromModelData; a side without
            // selection gets Missing.
            autoFitPrintData.SupportedNoiseSuppression = sessionData.InstrumentSelection.HasSide(side)
                ? (queryHipcModel.Value
                    .GetVersionInformation(sessionData.InstrumentSelection.Value(side)?.InstrumentKey.ToHearingDeviceConfiguration())?.Generation)
                    .GetSupportedNoiseSuppressionVariantFromModelData(
                        queryVariabilityModel.Value.GetVariant(
                            sessionData.InstrumentSelection.Value(side)?.InstrumentKey.ToHearingDeviceConfiguration(),
                            "FVM.NoiseSuppressionControl"))
                : NoiseSuppressionVariant.Missing;
            autoFitPrintData.IsDemoFlexInstrument = sessionData.InstrumentSelection.Value(side)?.IsDemoFlexInstrument ?? false;
            // Stored in the temporary session state, not in the patient's print data.
            GetTemporarySession<AutoFitManagerState>(sessionData).AutoFitPrintDataSnapshot.Assign(side, autoFitPrintData);
        }

        /// <summary>
        /// Returns one measured Reag entry per standard input level for which the response engine
        /// yields exactly one curve; a level giving null or several curves is skipped, so the array
        /// can be shorter than the level list or empty.
        /// </summary>
        private AutoFitSpectrum[] GetInsertionGain(SessionData sessionData, StrictSide side, CurveType curveType)
        {
            var result = new List<AutoFitSpectrum>();
            var inputLevels = GetStandardInputLevels(sessionData);
            foreach (var inputLevel in inputLevels)
            {
                var signalDefinition = new SignalDefinition
                {
                    FreeFieldAngle = FreeFieldAngle._0,
                    StimuliType = StimuliType.Speech,
                    Stimulus = inputLevel
                };
                // Each call asks for a single speech signal at the current level with
                // FreeFieldAngle._0, in the Fitting environment on the default broadband grid for
                // ProgramSlotC.
                var calculatedCurves = responseEngine.Value.GetGainResponse(sessionData,
                    new[] { signalDefinition }, curveType, SimulationEnvironmentType.Fitting,
                    BroadbandGrid.Default, side, ProgramSlot.ProgramSlotC);
                if (calculatedCurves != null && calculatedCurves.Length == 1)
                {
                    var curve = calculatedCurves[0];
                    // The curve's frequencies and values become the entry's spectrum unchanged.
                    var spectrum = new Spectrum
                    {
                        Frequencies = curve.Values.Frequencies,
                        Values = curve.Values.Values
                    };
                    // The entry carries both the AutoFitInputLevel converted from the raw level
                    // and the raw level itself.
                    result.Add(new AutoFitSpectrum(AutoFitConverter.ConvertToAutoFitInputLevel(inputLevel), inputLevel, side, AutoFitSpectrumType.Measured, AutoFitProcedure.Reag, spectrum));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds the Speechmapping snapshot for one side from the live aided list plus target
        /// entries, fills device and fitting data, and stores it as that side's
        /// SpeechmappingPrintDataSnapshot.
        /// </summary>
        private void CreateSpeechmappingPrintDataSnapshot(SessionData sessionData, StrictSide side)
        {
            var connection = GetSessionDataFromRemSession(sessionData.SessionId,
                s => s,
                () => throw new InvalidOperationException("No session found with id " + sessionData.SessionId)
            );
            var graphState = GetTemporarySession<AutoFitGraphData>(sessionData);
            InitializeSpeechmappingPrintData(sessionData);
            var autoFitState = GetTemporarySession<AutoFitManagerState>(sessionData);
            // The list starts from what the live record already holds, so earlier aided entries
            // carry into the snapshot.
            var printList = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Value(side).AidedMeasurements.ToList();

            // Without REM targets, an empty target is added for every standard input level so each
            // level still appears in the list.
            if (graphState.RemTargets == null || !graphState.RemTargets.Any())
            {
                var inputLevels = GetStandardInputLevels(sessionData);
                foreach (var inputLevel in inputLevels)
                {
                    var targetAutoFit = CreateEmptyTargetAutoFitSpectrum(inputLevel, side);
                    printList.Add(targetAutoFit);
                }
            }
            else
            {
                // With targets, only these four levels are searched; a level without a matching
                // target adds nothing.
                foreach (var autoFitInputLevel in new[]
                {
                    AutoFitInputLevel.BelowNormal, AutoFitInputLevel.Normal, AutoFitInputLevel.AboveNormal, AutoFitInputLevel.High
                })
                {
                    var autoFit = CreateTargetAutoFitSpectrum(
                        autoFitInputLevel, side, graphState.RemTargets);
                    if (autoFit != null)
                    {
                        printList.Add(autoFit);
                    }
                }
            }

            // Several members dereference InstrumentSelection.Value(side) directly, so the side
            // must have an instrument selection; the date is the moment of snapshot creation.
            var spectrumData = new SpeechmappingPrintData
            {
                AidedSignalType = StimuliType.Speech,
                AidedMeasurementDate = DateTime.Now,
                AidedMeasurements = printList.ToArray(),
                MeasurementSystem = connection.ModuleName,
                SerialNumber = connection.SerialNumbers?.Value(side),
                ReceiverSerialNumber = sessionData.InstrumentSelection.Value(side).SmartSpeakerModuleData?.SerialNumber,
                IsSmartSpeakerModuleSupported = sessionData.InstrumentSelection.Value(side).SmartSpeakerModuleData != null,
                FamilyName = connection.FamilyNames?.Value(side),
                Style = connection.Styles?.Value(side),
                FittingLevel = connection.FittingLevels?.Value(side),
                BatterySize = connection.BatterySizes?.Value(side),
                AutoFitRemFeatures = remSettingsSnapshotProvider.Value.GetRemFeatures(sessionData, side),
                IsManualTrimmingDone = IsManualTrimmingDone(sessionData).Value(side),
                AutoFitRationale = autoFitState.SelectedRationale,
                AcousticOptions = instrumentPrintDataProvider.Value.GetAcoustics(sessionData.InstrumentSelection.Value(side)),
                WireLength = sessionData.InstrumentSelection.Value(side).SmartSpeakerModuleData?.WireLength ?? WireLength.Unknown,
                IsCustom = sessionData.InstrumentSelection.Value(side).InstrumentKey.IsCustom(),
                SupportedNoiseSuppression = sessionData.InstrumentSelection.HasSide(side) ? (queryHipcModel.Value
                    .GetVersionInformation(sessionData.InstrumentSelection.Value(side)?.InstrumentKey
                        .ToHearingDeviceConfiguration())?.Generation).GetSupportedNoiseSuppressionVariantFromModelData(
                        queryVariabilityModel.Value.GetVariant(
                            sessionData.InstrumentSelection.Value(side)?.InstrumentKey.ToHearingDeviceConfiguration(),
                            "FVM.NoiseSuppressionControl"))
                    : NoiseSuppressionVariant.Missing,
                IsDemoFlexInstrument = sessionData.InstrumentSelection.Value(side)?.IsDemoFlexInstrument ?? false
            };

            // Replaces any earlier snapshot for this side; SaveSpeechmappingToPrintData reads it
            // together with the graph's current curves.
            autoFitState.SpeechmappingPrintDataSnapshot.Assign(side, spectrumData);
        }

        /// <summary>
        /// Clears only the automatic Reag results, their input levels and the insertion targets;
        /// manual results, in-situ target responses, AfterAdjustment and device data stay. Sides
        /// without a record are skipped.
        /// </summary>
        private void RemoveAutomaticReagFromPrintData(SessionData sessionData, IEnumerable<StrictSide> sides)
        {
            foreach (var side in sides)
            {
                var printData = sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Value(side);
                if (printData != null)
                {
                    printData.REAGMeasuredHighInput = null;
                    printData.REAGMeasuredInput = null;
                    printData.REAGMeasuredLowInput = null;
                    printData.REAGMeasuredHighOutput = null;
                    printData.REAGMeasuredOutput = null;
                    printData.REAGMeasuredLowOutput = null;
                    // Zero is written as the input level of the cleared data.
                    printData.REAGInputLevelHigh = 0;
                    printData.REAGInputLevel = 0;
                    printData.REAGInputLevelLow = 0;
                    printData.REAGTargetHigh = null;
                    printData.REAGTarget = null;
                    printData.REAGTargetLow = null;
                }
            }
        }

        /// <summary>
        /// Empties the aided list to an empty array, not null, and clears the date; all other
        /// fields, Sii measurements included, stay.
        /// </summary>
        private void RemoveSpeechmappingFromPrintData(SessionData sessionData, IEnumerable<StrictSide> sides)
        {
            foreach (var side in sides)
            {
                var printData = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData?.Value(side);
                if (printData != null)
                {
                    printData.AidedMeasurements = Array.Empty<AutoFitSpectrum>();
                    printData.AidedMeasurementDate = null;
                }
            }
        }

        /// <summary>
        /// Ensures both sides have a record, whichever sides the caller works on, and overwrites
        /// Rationale and Program on each from the REM connection on every call; throws
        /// InvalidOperationException when the session has no REM connection.
        /// </summary>
        private void InitializeAutoFitPrintData(SessionData session)
        {
            var connection = GetSessionDataFromRemSession(session.SessionId,
                s => s,
                () => throw new InvalidOperationException("No session found with id " + session.SessionId)
            );

            if (session.ClientData.ClinicalPatient.AutoFitPrintData == null)
            {
                session.ClientData.ClinicalPatient.AutoFitPrintData = new Sideable<AutoFitPrintData>();
            }

            session.ClientData.ClinicalPatient.AutoFitPrintData.Left =
                    InitializeAutoFitPrintDataSide(session.ClientData.ClinicalPatient.AutoFitPrintData.Left, connection.Rationales.Left, connection.Programs.Left);
            session.ClientData.ClinicalPatient.AutoFitPrintData.Right =
                InitializeAutoFitPrintDataSide(session.ClientData.ClinicalPatient.AutoFitPrintData.Right, connection.Rationales.Right, connection.Programs.Right);
        }

        /// <summary>
        /// Reuses the given instance when present, so its other fields survive; only Rationale and
        /// Program are overwritten.
        /// </summary>
        private AutoFitPrintData InitializeAutoFitPrintDataSide(AutoFitPrintData printData, string rationale, string program)
        {
            if (printData == null)
            {
                printData = new AutoFitPrintData();
            }

            printData.Rationale = rationale;
            printData.Program = program;

            return printData;
        }

        /// <summary>
        /// Same as InitializeAutoFitPrintData, for Speechmapping records.
        /// </summary>
        private void InitializeSpeechmappingPrintData(SessionData sessionData)
        {
            var connection = GetSessionDataFromRemSession(sessionData.SessionId,
                s => s,
                () => throw new InvalidOperationException("No session found with id " + sessionData.SessionId)
            );

            if (sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData == null)
            {
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData = new Sideable<SpeechmappingPrintData>();
            }

            sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Left =
                InitializeSpeechmappingPrintDataSide(sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Left, connection.Rationales.Left, connection.Programs.Left);
            sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Right =
                InitializeSpeechmappingPrintDataSide(sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Right, connection.Rationales.Right, connection.Programs.Right);
        }

        private SpeechmappingPrintData InitializeSpeechmappingPrintDataSide(SpeechmappingPrintData printData, string rationale, string program)
        {
            if (printData == null)
            {
                // A new record gets an empty aided list and Undefined response type, so later code
                // can call ToList on AidedMeasurements without a null check.
                printData = new SpeechmappingPrintData
                {
                    AidedMeasurements = Array.Empty<AutoFitSpectrum>(),
                    GraphResponseType = ResponseType.Undefined
                };
            }

            printData.Rationale = rationale;
            printData.Program = program;
            return printData;
        }

        /// <summary>
        /// This and the two methods below read per-side flags kept in AutoFitManagerState.
        /// </summary>
        private Sideable<bool> IsUnaidedMeasurementDone(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitManagerState>(sessionData).IsUnaidedMeasurementDone;
        }

        private Sideable<bool> IsAidedManualMeasurementDone(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitManagerState>(sessionData).IsAidedManualMeasurementDone;
        }

        private Sideable<bool> IsManualTrimmingDone(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitManagerState>(sessionData).IsManualTrimmingDone;
        }

        /// <summary>
        /// Collects the side's speechmapping curves from AfterAdjustment and appends HTL and UCL
        /// entries, both tagged Normal with level value 65 whatever levels the curves use; the
        /// caller checks AfterAdjustment for null first.
        /// </summary>
        private static AutoFitSpectrum[] CreateSpeechmappingPrintSpectrums(StrictSide side, Spectrum htlSpectrum,
            Spectrum uclSpectrum, AutoFitGraphData state)
        {
            var printSpectrums = new List<AutoFitSpectrum>();

            printSpectrums.AddRange(state.AfterAdjustment.OfSide(side).Speechmapping());
            //HTL
            printSpectrums.Add(new AutoFitSpectrum
            {
                Id = new AutoFitSpectrumId
                {
                    InputLevel = AutoFitInputLevel.Normal,
                    InputLevelValue = 65,
                    Procedure = AutoFitProcedure.Speechmapping,
                    Side = side,
                    SpectrumType = AutoFitSpectrumType.Htl
                },
                Spectrum = htlSpectrum
            });

            //UCL
            printSpectrums.Add(new AutoFitSpectrum
            {
                Id = new AutoFitSpectrumId
                {
                    InputLevel = AutoFitInputLevel.Normal,
                    InputLevelValue = 65,
                    Procedure = AutoFitProcedure.Speechmapping,
                    Side = side,
                    SpectrumType = AutoFitSpectrumType.Ucl
                },
                Spectrum = uclSpectrum
            });

            return printSpectrums.ToArray();
        }

        /// <summary>
        /// Selects rather than builds: returns the one target entry for that level and side under
        /// Speechmapping, null if none, and SingleOrDefault throws if several match.
        /// </summary>
        private static AutoFitSpectrum CreateTargetAutoFitSpectrum(AutoFitInputLevel autoFitInputLevel, StrictSide side, 
            AutoFitSpectrum[] remTargets)
        => remTargets.SingleOrDefault(a => a.Id.InputLevel == autoFitInputLevel &&
                                            a.Id.Side == side &&
                                            a.Id.SpectrumType == AutoFitSpectrumType.Target &&
                                            a.Id.Procedure == AutoFitProcedure.Speechmapping);


        /// <summary>
        /// Empty frequency and value arrays keep a placeholder target for the level with no points
        /// in it.
        /// </summary>
        private static AutoFitSpectrum CreateEmptyTargetAutoFitSpectrum(int inputLevel, StrictSide side)
            => new AutoFitSpectrum(AutoFitConverter.ConvertToAutoFitInputLevel(inputLevel), inputLevel, side,
                AutoFitSpectrumType.Target, AutoFitProcedure.Speechmapping, new Spectrum
                {
                    Frequencies = Array.Empty<double>(),
                    Values = Array.Empty<double>()
                });

        /// <summary>
        /// Subtracts the second spectrum's values from the first's index by index and keeps the
        /// first's frequencies; first values [90, 95] and second values [65, 70] give [25, 25].
        /// </summary>
        private static Spectrum SpectrumSubstract(Spectrum firstSpectrum, Spectrum secondSpectrum)
        {
            // Only the counts are compared; the frequency values themselves are not checked
            // against each other.
            if (firstSpectrum.Frequencies.Length != secondSpectrum.Frequencies.Length)
            {
                throw new InvalidOperationException();
            }

            var destinationSpectrum = new Spectrum
            {
                Frequencies = new double[firstSpectrum.Frequencies.Length],
                Values = new double[firstSpectrum.Frequencies.Length],
            };

            // The loop runs over the first spectrum's Values, so that array must not be longer
            // than its Frequencies, and the second spectrum must have at least as many values.
            for (var i = 0; i < firstSpectrum.Values.Length; i++)
            {
                destinationSpectrum.Values[i] = firstSpectrum.Values[i] - secondSpectrum.Values[i];
                destinationSpectrum.Frequencies[i] = firstSpectrum.Frequencies[i];
            }

            return destinationSpectrum;
        }

        /// <summary>
        /// Takes the rationale name of the first program setup of each side's instrument selection;
        /// a side without selection gives null. The restore fallbacks use it, whereas the
        /// initialize methods take rationale from the REM connection.
        /// </summary>
        private Sideable<string> GetRationales(SessionData sessionData)
        {
            return new Sideable<string>
            {
                Left = sessionData.InstrumentSelection.Left?.Programs.ProgramSetups[0].RationaleName,
                Right = sessionData.InstrumentSelection.Right?.Programs.ProgramSetups[0].RationaleName,
            };
        }

        /// <summary>
        /// Same as GetRationales, for the program template.
        /// </summary>
        private Sideable<string> GetPrograms(SessionData sessionData)
        {
            return new Sideable<string>
            {
                Left = sessionData.InstrumentSelection.Left?.Programs.ProgramSetups[0].ProgramTemplate,
                Right = sessionData.InstrumentSelection.Right?.Programs.ProgramSetups[0].ProgramTemplate,
            };
        }

        /// <summary>
        /// With an initial snapshot, the live record becomes a copy of it with a few current values
        /// kept; without one, the side is replaced by a new record holding only program and
        /// rationale, dropping all measurement data.
        /// </summary>
        private void RestoreInitialAutoFitPrintData(SessionData sessionData, StrictSide side, AutoFitManagerState state)
        {
            if (sessionData.ClientData.ClinicalPatient.AutoFitPrintData == null)
            {
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData = new Sideable<AutoFitPrintData>();
            }

            // An empty live record is created only when a snapshot exists, because the branch
            // below copies the live record and needs it non-null; when neither exists,
            // currentPrintData stays null but is used only in that branch.
            if (sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side) == null
                     && state.AutoFitInitialPrintDataSnapshot.Value(side) != null)
            {
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Assign(side, new AutoFitPrintData());
            }

            var currentPrintData = sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side);
            var initialSnapshotPrintData = state.AutoFitInitialPrintDataSnapshot.Value(side);
            if (state.AutoFitInitialPrintDataSnapshot.Value(side) != null)
            {
                // This copy holds the current values that must survive, because currentPrintData
                // is about to point at a copy of the snapshot.
                var currentFittingData = currentPrintData.Copy();

                // A copy of the snapshot is stored as the live print data, and the fields
                // below are written onto it.
                currentPrintData = initialSnapshotPrintData.Copy();

                // These fields keep their current values rather than the snapshot's: the manual
                // flags, the response type and the in-situ target responses.
                currentPrintData.IsManualMeasurementSelected = currentFittingData.IsManualMeasurementSelected;
                currentPrintData.IsManualMeasurementDone = currentFittingData.IsManualMeasurementDone;
                currentPrintData.GraphResponseType = currentFittingData.GraphResponseType;
                currentPrintData.REAGTargetResponse = currentFittingData.REAGTargetResponse;
                currentPrintData.REAGTargetResponseLow = currentFittingData.REAGTargetResponseLow;
                currentPrintData.REAGTargetResponseHigh = currentFittingData.REAGTargetResponseHigh;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Assign(side, currentPrintData);
            }
            else
            {
                // Program and rationale here come from the instrument selection, not the REM
                // connection.
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Assign(side,
                    new AutoFitPrintData()
                    {
                        Program = GetPrograms(sessionData).Value(side),
                        Rationale = GetRationales(sessionData).Value(side)
                    });
            }
        }

        /// <summary>
        /// Same restore pattern as RestoreInitialAutoFitPrintData, for Speechmapping records.
        /// </summary>
        private void RestoreInitialSpeechmappingPrintData(SessionData sessionData, StrictSide side, AutoFitManagerState state)
        {
            if (sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData == null)
            {
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData = new Sideable<SpeechmappingPrintData>();
            }

            // Needed for the same reason as in RestoreInitialAutoFitPrintData: the branch below
            // copies the live record.
            if (sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Value(side) == null
                     && state.SpeechmappingInitialPrintDataSnapshot.Value(side) != null)
            {
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Assign(side, new SpeechmappingPrintData());
            }

            var currentPrintData = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Value(side);
            var initialSnapshotPrintData = state.SpeechmappingInitialPrintDataSnapshot.Value(side);
            if (state.SpeechmappingInitialPrintDataSnapshot.Value(side) != null)
            {
                var currentFittingData = currentPrintData.Copy();

                currentPrintData = initialSnapshotPrintData.Copy();

                currentPrintData.IsManualTrimmingDone = currentFittingData.IsManualTrimmingDone;
                currentPrintData.GraphResponseType = currentFittingData.GraphResponseType;
                currentPrintData.AidedMeasurementDate = currentFittingData.AidedMeasurementDate;
                // Only this side's Speechmapping target entries carry over from the current list;
                // measured curves, HTL and UCL are dropped, and the rest of the record comes from
                // the initial snapshot.
                currentPrintData.AidedMeasurements = currentFittingData.AidedMeasurements.Speechmapping().OfSide(side).OfType(AutoFitSpectrumType.Target);
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Assign(side, currentPrintData);
            }
            else
            {
                // The fallback also sets an empty aided list, Undefined response type and the
                // currently selected rationale.
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Assign(side,
                    new SpeechmappingPrintData()
                    {
                        Program = GetPrograms(sessionData).Value(side),
                        Rationale = GetRationales(sessionData).Value(side),
                        GraphResponseType = ResponseType.Undefined,
                        AidedMeasurements = Array.Empty<AutoFitSpectrum>(),
                        AutoFitRationale = state.SelectedRationale,
                    });
            }
        }
    }
}
