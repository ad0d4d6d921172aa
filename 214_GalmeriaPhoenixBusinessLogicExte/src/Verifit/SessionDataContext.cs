/*
 * Keeps the Verifit measurement state of one fitting session inside the session's TemporaryData
 * store, under fixed string keys held binaurally, per side or per program, and rebuilds views such
 * as per-level SII values, applied sides and print data from it. Measurement results are merged
 * per side and input level, while live curves keep only the latest entry per side. Gain handling
 * works on each program's live "Gain"/"Map" matrix: StoreGainSnapshot records the initial gain,
 * StoreSnapshot records the gain before a measurement plus copies of the measurement and audiogram
 * entries, and ApplyGain, DiscardGain and RestoreSnapshot write stored matrices back into the
 * session. Many writers create TemporaryData when it is missing, while the snapshot and print-data
 * helpers expect it to exist already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;
using static System.FormattableString;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [Export(new[] { typeof(SessionDataContext) }, IsSingleton = false)]
    internal partial class SessionDataContext : SessionDataContextBase, ISessionDataContext
    {
        private readonly IFittingManagerFacade fittingManagerFacade;
        // Supplies the per-side instrument and acoustic descriptions that SetVerifitTempPrintData
        // copies into the temporary print data.
        private readonly IInstrumentPrintDataProvider instrumentPrintDataProvider;

        [ImportingFactory]
        public delegate SessionDataContext Factory(string fittingSessionId);

        // The fitting session id is kept on the instance, while storage, connection storage and
        // logging go to the base class; logging may be null, so log calls here use ?. or an
        // enabled check first.
        [ImportingConstructor]
        public SessionDataContext(
            string fittingSessionId,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            IFittingManagerFacade fittingManagerFacade,
            IInstrumentPrintDataProvider instrumentPrintDataProvider,
            ILogging<SessionDataContext> logging = null)
            : base(sessionStorage, mediumConnectionStorage, logging)
        {
            this.fittingManagerFacade = fittingManagerFacade;
            this.instrumentPrintDataProvider = instrumentPrintDataProvider;
            this.FittingSessionId = fittingSessionId;
        }

        public SessionData GetSessionData()
        {
            return SessionData;
        }

        public string GetMediumSessionId()
        {
            return this.MediumSessionId;
        }

        // Builds one SII entry per side and preferred level, Left entries first; with three
        // preferred levels the result always has six entries, and entries with no stored curve
        // keep their SII fields unset.
        public SiiMeasurement[] GetSiiData()
        {
            var levelIds = ClfsConfiguration.GetPreferredLevels(SessionData);
            var savedMeasurementResults = GetMeasurementResults().Stored;

            var siiSnapshots = new List<SiiMeasurement>();

            foreach (var singleSide in new[] { StrictSide.Left, StrictSide.Right })
            {
                foreach (var singleLevel in levelIds)
                {
                    var siiSnapshot = new SiiMeasurement()
                    {
                        Level = singleLevel.ToLevelName(),
                        LevelValue = Verifit.Converters.VerifitConverter.ConvertLevelIdToInt(singleLevel),
                        Side = singleSide,
                    };
                    // SingleOrDefault throws when more than one stored result shares a side and
                    // level name, so the stored history must hold at most one result per pair; the
                    // merge in AddMeasurementResults keeps that as long as each input array has
                    // none.
                    var measurement = savedMeasurementResults?.SingleOrDefault(x => x.Side == singleSide && x.InputLevelKey == singleLevel.ToLevelName());
                    // The FINAL_AID spectrum serves as the initial aided curve and the
                    // VALIDATION_AID spectrum as the validation curve.
                    var initial = measurement?[VerifitSpectrumType.FINAL_AID];
                    var validation = measurement?[VerifitSpectrumType.VALIDATION_AID];

                    if (initial is not null || validation is not null)
                    {
                        siiSnapshot.InitialAided = initial?.AidedSii;
                        siiSnapshot.ValidationAided = validation?.AidedSii;
                        // Unaided SII comes from the initial curve when present, otherwise from
                        // the validation curve; with only a validation curve, InitialAided stays
                        // null and Unaided takes the validation value.
                        siiSnapshot.Unaided = initial?.UnaidedSii ?? validation?.UnaidedSii;
                    }

                    siiSnapshots.Add(siiSnapshot);
                }
            }

            return siiSnapshots.ToArray();
        }

        // Stores both the validation flag and the requested configuration under
        // "ValidationMeasurementParameters", reusing an existing entry so its other fields are
        // kept.
        public void AddMeasurementParameters(bool performValidation, MeasurementConfiguration measurementConfiguration)
        {
            // Creating the store on first use lets these setters run on a session that has no
            // temporary data yet.
            if (SessionData.TemporaryData == null) SessionData.TemporaryData = new GenericSystemData();

            var validationMeasurementParameters =
                (ValidationMeasurementParameters) SessionData.TemporaryData.GetBinauralValue(
                    "ValidationMeasurementParameters");

            if (validationMeasurementParameters == null) validationMeasurementParameters = new ValidationMeasurementParameters();

            validationMeasurementParameters.PerformValidationMeasurement = performValidation;
            validationMeasurementParameters.MeasurementConfiguration = measurementConfiguration;

            SessionData.TemporaryData.SetBinauralValue(validationMeasurementParameters,
                "ValidationMeasurementParameters");
        }

        // Unlike AddMeasurementParameters, only the flag changes here; a configuration stored
        // earlier stays in place.
        public void SetMeasurementValidationParameter(bool performValidation)
        {
            if (SessionData.TemporaryData == null) SessionData.TemporaryData = new GenericSystemData();

            var validationMeasurementParameters =
                (ValidationMeasurementParameters) SessionData.TemporaryData.GetBinauralValue(
                    "ValidationMeasurementParameters");

            if (validationMeasurementParameters == null) validationMeasurementParameters = new ValidationMeasurementParameters();

            validationMeasurementParameters.PerformValidationMeasurement = performValidation;

            SessionData.TemporaryData.SetBinauralValue(validationMeasurementParameters,
                "ValidationMeasurementParameters");
        }

        // After removal PerformValidationMeasurement returns false and both requested-measurement
        // getters return null.
        public void RemoveMeasurementParameters()
        {
            SessionData.TemporaryData?.RemoveBinauralValue("ValidationMeasurementParameters");
        }

        public bool PerformValidationMeasurement()
        {
            var validationMeasurementParameters =
                (ValidationMeasurementParameters)SessionData.TemporaryData?.GetBinauralValue("ValidationMeasurementParameters");

            return validationMeasurementParameters?.PerformValidationMeasurement ?? false;
        }

        public MeasurementType? RequestedMeasurement()
        {
            var validationMeasurementParameters =
                (ValidationMeasurementParameters)SessionData.TemporaryData?.GetBinauralValue("ValidationMeasurementParameters");

            return validationMeasurementParameters?.MeasurementConfiguration?.MeasurementType;
        }

        // Sets the given value for the listed sides and leaves the other side as stored; a new
        // entry starts with both sides false. Example: calling with [Right] and true on an empty
        // store gives Left false, Right true, so GetAppliedSides then returns only Left.
        public void SetDiscardedSidesParameter(StrictSide[] strictSides, bool value)
        {
            // Null or empty side lists and a missing session are logged and ignored instead of
            // creating an empty entry.
            if (strictSides.IsNullOrEmpty() || SessionData == null)
            {
                Logging?.Info("No data to set.");
                return;
            }

            if (SessionData.TemporaryData == null) SessionData.TemporaryData = new GenericSystemData();

            var discardedSidesParameter =
                (DiscardedSidesParameter) SessionData.TemporaryData.GetBinauralValue(
                    "DiscardedSidesParameter");

            if (discardedSidesParameter == null)
            {
                discardedSidesParameter = new DiscardedSidesParameter();
                discardedSidesParameter.DiscardedSides = new Sideable<bool>() {Left = false, Right = false};
            }

            foreach (StrictSide side in strictSides)
            {
                discardedSidesParameter.DiscardedSides.Assign(side, value);
            }

            SessionData.TemporaryData.SetBinauralValue(discardedSidesParameter, "DiscardedSidesParameter");
        }

        public void RemoveDiscardedSidesParameter()
        {
            SessionData.TemporaryData?.RemoveBinauralValue("DiscardedSidesParameter");
        }

        // Removing first replaces the whole "HistoricalMeasurements" entry, live preview included,
        // so the targets are stored as given rather than merged with earlier results.
        public void AddTargets(VerifitMeasurementResult[] targets)
        {
            RemoveMeasurementResults();
            AddMeasurementResults(targets);
        }

        // Starts from both sides and removes each side flagged as discarded; with no
        // discarded-sides entry both sides are returned.
        public StrictSide[] GetAppliedSides()
        {
            var sides = new List<StrictSide>{StrictSide.Left, StrictSide.Right };
            foreach(StrictSide discardedSide in GetDiscardedSidesParameter())
            {
                sides.Remove(discardedSide);
            }

            return sides.ToArray();
        }

        // Reads the flags in fixed order Left then Right, so the result holds zero, one or two
        // sides; GetUndiscardedPrintData chooses its case by that count.
        private StrictSide[] GetDiscardedSidesParameter()
        {
            var sides = new List<StrictSide>();
            var discardedSides =
                (DiscardedSidesParameter) SessionData.TemporaryData?.GetBinauralValue(
                    "DiscardedSidesParameter");
            if (discardedSides?.DiscardedSides?.Left == true) {
                sides.Add(StrictSide.Left);
            }
            if(discardedSides?.DiscardedSides?.Right == true)
            {
                sides.Add(StrictSide.Right);
            }

            return sides.ToArray();
        }

        public MeasurementConfiguration RequestedMeasurementConfiguration()
        {
            var validationMeasurementParameters =
                (ValidationMeasurementParameters)SessionData.TemporaryData?.GetBinauralValue("ValidationMeasurementParameters");

            return validationMeasurementParameters?.MeasurementConfiguration;
        }

        // With no stored result array the input array itself is stored; otherwise it is merged so
        // new results replace old ones of the same side and input level while old results at other
        // levels stay.
        public void AddMeasurementResults(VerifitMeasurementResult[] measurementResults)
        {
            if (SessionData.TemporaryData == null) SessionData.TemporaryData = new GenericSystemData();

            var historicalMeasurements =
                (HistoricalMeasurements) SessionData.TemporaryData?.GetBinauralValue(
                    "HistoricalMeasurements");

            // A stored object whose result array is null is replaced by a new object, so a live
            // preview it held is not carried over.
            if (historicalMeasurements?.MeasurementResults == null)
            {
                historicalMeasurements = new HistoricalMeasurements() {MeasurementResults = measurementResults};
            }
            else
            {
                MergeResults(historicalMeasurements, measurementResults.ToList());
            }

            SessionData.TemporaryData.SetBinauralValue(historicalMeasurements, 
                "HistoricalMeasurements");
            LogMeasurementResultsSetInSession(historicalMeasurements);
        }

        // Replaces live curves side by side: every entry of the new snapshot is kept, and for a
        // side the snapshot lacks, only the last earlier entry of that side survives.
        public void AddLiveMeasurement(VerifitMeasurementResult[] liveSnapshot)
        {
            var temporaryData = SessionData.TemporaryData ?? new GenericSystemData();
            var historicalMeasurements = (HistoricalMeasurements) temporaryData.GetBinauralValue("HistoricalMeasurements") ?? new HistoricalMeasurements();

            var existingLivePreview = new List<VerifitMeasurementResult>(historicalMeasurements.LivePreview ?? Array.Empty<VerifitMeasurementResult>());
            // Working in reverse and reversing back at the end puts kept earlier entries first, in
            // their old order, followed by the new snapshot in its own order.
            var liveSnapshotList = new List<VerifitMeasurementResult>(liveSnapshot.Reverse());

            foreach (var p in existingLivePreview.Reverse<VerifitMeasurementResult>())
            {
                // Trace: earlier [X Left, Y Right, Z Right] and snapshot [A Left] give list [A]; Z
                // is added, Y is skipped because Z already covers Right, X is skipped because of
                // A; reversing yields [Z, A].
                if (!liveSnapshotList.Exists(p2 => p2 != null && p2.Side.Equals(p.Side)))
                    liveSnapshotList.Add(p);
            }

            liveSnapshotList.Reverse();
            historicalMeasurements.LivePreview = liveSnapshotList.ToArray();

            // Assigning back matters when a new GenericSystemData was created above instead of the
            // session's own.
            SessionData.TemporaryData = temporaryData;
            SessionData.TemporaryData.SetBinauralValue(historicalMeasurements, "HistoricalMeasurements");
            LogLiveCurves(historicalMeasurements);
        }

        // Only the live preview is cleared; stored results stay under the same key.
        public void RemoveLiveMeasurements()
        {
            if (SessionData.TemporaryData == null) return;
            var measurements =
                (HistoricalMeasurements) SessionData.TemporaryData.GetBinauralValue("HistoricalMeasurements");
            if (measurements == null) return;

            measurements.LivePreview = null;
            SessionData.TemporaryData.SetBinauralValue(measurements, "HistoricalMeasurements");
            Logging?.Debug("Live curves has been removed");
        }

        // With no entry both arrays are empty, but when the entry exists a missing part comes back
        // as null; ToArray gives new arrays, so replacing their elements does not change the
        // stored arrays, though the result objects are shared.
        public MeasurementSessionResults GetMeasurementResults()
        {
            var historicalMeasurements =
                (HistoricalMeasurements) SessionData.TemporaryData?.GetBinauralValue("HistoricalMeasurements");
            if (historicalMeasurements == null)
            {
                Logging?.Debug("There are no measured nor live curves in the session");
                return new MeasurementSessionResults(){Stored = Array.Empty<VerifitMeasurementResult>(), Live = Array.Empty<VerifitMeasurementResult>()} ;
            }

            var measuredResults = historicalMeasurements.MeasurementResults?.ToArray();
            var liveResults = historicalMeasurements.LivePreview?.ToArray();
            return new MeasurementSessionResults()
            {
                Stored = measuredResults,
                Live = liveResults
            };
        }

        // Reports per side whether an instrument is connected, as worked out by the base class.
        public Sideable<bool> ConnectedInstruments()
        {
            return AreInstrumentsConnected();
        }

        // Replaces the audiograms of both sides at once; there is no per-side merge.
        public void AddAudiograms(Galmeria.Phoenix.Sideable<VerifitSpectrum[]> sideableAudiograms)
        {
            if (SessionData.TemporaryData == null) SessionData.TemporaryData = new GenericSystemData();

            var verifitAudiogram =
                (HistoricalAudiograms) SessionData.TemporaryData.GetBinauralValue("HistoricalAudiograms");

            if (verifitAudiogram == null)
            {
                verifitAudiogram = new HistoricalAudiograms() { Audiograms = sideableAudiograms };
            }

            verifitAudiogram.Audiograms = sideableAudiograms;

            SessionData.TemporaryData.SetBinauralValue(verifitAudiogram,
                "HistoricalAudiograms");
        }

        // With nothing stored, both sides get empty arrays instead of null.
        public Sideable<VerifitSpectrum[]> GetAudiograms()
        {
            var verifitAudiogram = ((HistoricalAudiograms)SessionData.TemporaryData?.GetBinauralValue("HistoricalAudiograms"))?.Audiograms;
            if (verifitAudiogram == null)
            {
                verifitAudiogram = new Sideable<VerifitSpectrum[]> { Right = Array.Empty<VerifitSpectrum>(), Left = Array.Empty<VerifitSpectrum>() };
            }
            return verifitAudiogram;
        }

        // Clears the per-side general data of the selected sides, the per-program data of each
        // program listed in HiData, and the audiogram, measurement and validation-parameter
        // entries; discarded sides, print data, client RECD data and the snapshot copies stay.
        public void RemoveVerifitTemporaryData()
        {
            Logging?.Info("Remove Verifit specific temporary data from session.");
            
            foreach (var side in SessionData.InstrumentSelection.StrictSides())
            {
                SessionData.TemporaryData?.RemoveGeneralValue(side, "VerifitTemporaryData");
            }

            var hiData = SessionData?.TemporaryData?.HiData;
            if (hiData != null)
            {
                foreach (var side in hiData.StrictSides())
                {
                    var verifitProgramData = hiData.Value(side).ProgramData;
                    if (verifitProgramData != null)
                    {
                        foreach (var programData in verifitProgramData)
                        {
                            Logging?.Info(Invariant($"Removing Verifit temporary data from program {programData.ProgramId}"));
                            SessionData.TemporaryData?.RemoveProgramValue(side, programData.ProgramId, "VerifitTemporaryProgramData");
                        }
                    }
                }
            }

            SessionData.TemporaryData?.RemoveBinauralValue("HistoricalAudiograms");
            SessionData.TemporaryData?.RemoveBinauralValue("HistoricalMeasurements");
            SessionData.TemporaryData?.RemoveBinauralValue("ValidationMeasurementParameters");
        }

        // Clears only the adjusted and before-measurement gains of each program; InitialGain
        // stays, so DiscardGain can still restore the starting gain afterwards.
        public void ClearMeasurementTemporaryData(IEnumerable<StrictSide> sides)
        {
            foreach (var side in sides)
            {
                // Programs come from each given side's instrument selection, so every side passed
                // in must be selected.
                var programSetups = SessionData.InstrumentSelection.Value(side).Programs.ProgramSetups;
                foreach (var programSetup in programSetups)
                {
                    var temporaryProgramData = SessionData.GetTemporaryProgramData(side, programSetup.ProgramId);
                    if (temporaryProgramData != null)
                    {
                        temporaryProgramData.AdjustedGain = null;
                        temporaryProgramData.GainBeforeMeasurement = null;
                        SessionData.TemporaryData.SetProgramValue(temporaryProgramData, side, programSetup.ProgramId, "VerifitTemporaryProgramData");
                        Logging?.Debug(Invariant($"Temporary verifit program data removed on {side} side in {programSetup.ProgramId} program"));
                    }
                }
            }
        }

        // Writes a fresh VerifitTemporaryData for every selected side, overwriting earlier ones,
        // which also resets the delta gain read by GetVerifitDeltaGain.
        public void AddTemporaryVerifitSessionData()
        {
            Logging?.Info("Create generic verifit data in temporary session object.");
            if (SessionData.TemporaryData == null)
            {
                SessionData.TemporaryData = new GenericSystemData();
            }

            foreach (var side in SessionData.InstrumentSelection.StrictSides())
            {
                SessionData.TemporaryData.SetGeneralValue(new VerifitTemporaryData(), side, "VerifitTemporaryData");
            }
        }

        // Creates a new program entry holding only InitialGain for each program with a gain
        // matrix, replacing earlier entries and so dropping any adjusted or before-measurement
        // gain; this must run before StoreSnapshot, which only updates existing entries.
        public void StoreGainSnapshot()
        {
            Logging?.Info("Store gain snapshot in temporary session object.");
            if (SessionData.TemporaryData == null)
            {
                SessionData.TemporaryData = new GenericSystemData();
            }

            foreach (var side in SessionData.InstrumentSelection.StrictSides())
            {
                var programSetups = SessionData.InstrumentSelection.Value(side).Programs.ProgramSetups;
                foreach (var programSetup in programSetups)
                {
                    AddGainSnapshot(SessionData.TemporaryData, SessionData, programSetup.ProgramId, side);
                }
            }
        }

        public VerifitTemporaryData GetTemporaryData(StrictSide side)
        {
            return SessionData.GetTemporaryData(side);
        }

        // Writes back for each program the gain saved by DiscardGain; returns true if at least one
        // program changed.
        public bool ApplyGain(StrictSide[] affectedSides)
        {
            return ModifyProgramsSettings(affectedSides, ApplyGain);
        }

        // Saves each program's current gain as AdjustedGain and puts the initial gain back, so a
        // following ApplyGain returns to the adjusted gain.
        public bool DiscardGain(StrictSide[] affectedSides)
        {
            return ModifyProgramsSettings(affectedSides, DiscardGain);
        }

        // Records the gain before a measurement in each program's existing entry, then copies the
        // measurement and audiogram entries to their snapshot keys; TemporaryData must already
        // exist.
        public void StoreSnapshot()
        {
            foreach (var side in this.SessionData.InstrumentSelection.StrictSides())
            {
                var programSetups = SessionData.InstrumentSelection.Value(side).Programs.ProgramSetups;
                foreach (var programSetup in programSetups)
                {
                    AddGainSnapshotBeforeMeasurement(SessionData, programSetup.ProgramId, side);
                }
            }
            StoreMeasurementResultsSnapshot();
            StoreVerifitAudiogramsSnapshot();
        }

        // Reverses StoreSnapshot: audiogram and measurement entries are copied back, a missing
        // snapshot removing the entry, and each program's gain is reset to its before-measurement
        // gain, which is then cleared, so a second restore finds nothing to apply.
        public void RestoreSnapshot()
        {
            RestoreVerifitAudiogramsSnapshot();
            RestoreMeasurementResultsSnapshot();

            var sides = SessionData.InstrumentSelection.StrictSides().ToArray();
            this.ModifyProgramsSettings(sides, this.ApplyGainFromShapshotBeforeMeasurement);
        }

        // Updates one side of the binaural print-data entry, creating it with empty per-side
        // containers when absent; TemporaryData must already exist.
        public void SetVerifitTempPrintData(StrictSide side, VerifitMeasurementResult[] measurementResults,
            VerifitMeasurementSetup measurementSetup, VerifitRECD recd, PrintRemFeature[] remFeatures, VerifitSpectrum[] audiograms)
        {            
            var printData = ((VerifitTemporaryPrintData)SessionData.TemporaryData.GetBinauralValue("VerifitTemporaryPrintData"))?.PrintData;
            
            if (printData == null)
            {
                printData = new VerifitPrintData
                {
                    InstrumentData = new Sideable<InstrumentPrintData>(),
                    AcousticOptions = new Sideable<StringProperty[]>(),
                    RemFeatures = new Sideable<PrintRemFeature[]>(),
                    VerifitRECDs = new Sideable<VerifitRECD>(),
                    MeasurementSetups = new Sideable<VerifitMeasurementSetup>(),
                    Audiograms = new Sideable<VerifitSpectrum[]>()
                };
            }

            var instrumentSelection = SessionData.InstrumentSelection.Value(side);

            // Instrument and acoustic data are refreshed only when the side has an instrument
            // selection; otherwise earlier values for that side remain.
            if (instrumentSelection != null)
            {
                printData.InstrumentData.Assign(side, 
                    instrumentPrintDataProvider.GetInstrumentData(instrumentSelection));
                printData.AcousticOptions.Assign(side, 
                    instrumentPrintDataProvider.GetAcoustics(instrumentSelection));
            }

            printData.RemFeatures.Assign(side, remFeatures);
            printData.MeasurementSetups.Assign(side, measurementSetup);
            printData.VerifitRECDs.Assign(side, recd);
            printData.Audiograms.Assign(side, audiograms);
            // Measurement results are not kept per side: each call replaces the whole array, so
            // the last call's results are the ones printed.
            printData.MeasurementResults = measurementResults;
            printData.ToRemove = false;
            
            // A new wrapper is stored each time, while the print data object found above is reused
            // across calls.
            SessionData.TemporaryData.SetBinauralValue(new VerifitTemporaryPrintData{PrintData=printData}, "VerifitTemporaryPrintData");
        }

        // Clearing the other two print-data fields leaves the Verifit data as the only print data
        // on the clinical patient.
        public void SetVerifitPrintData(VerifitPrintData printData)
        {
            this.SessionData.ClientData.ClinicalPatient.AutoFitPrintData = null;
            this.SessionData.ClientData.ClinicalPatient.SpeechmappingPrintData = null;
                        
            this.SessionData.ClientData.ClinicalPatient.VerifitPrintData = printData;
        }

        public VerifitTemporaryPrintData GetTempPrintData()
        {
            return (VerifitTemporaryPrintData)SessionData.TemporaryData?.GetBinauralValue("VerifitTemporaryPrintData");
        }

        public VerifitPrintData GetPrintData()
        {
            return this.SessionData?.ClientData?.ClinicalPatient?.VerifitPrintData;
        }

        // Filters print data by the discarded-sides entry and works on a copy, leaving the passed
        // object unchanged; a null input yields null.
        public VerifitPrintData GetUndiscardedPrintData(VerifitPrintData printData)
        {
            
            StrictSide[] discardedSides = GetDiscardedSidesParameter() ?? Array.Empty<StrictSide>();                        
            switch (discardedSides.Length)
            {
                case 0: 
                    return printData?.Copy();
                case 1: 
                    var printDataToReturn = printData?.Copy();
                    if (printDataToReturn != null)
                    {
                        var sideToRemove = discardedSides[0];
                        var otherSide = sideToRemove.Flip();
                        
                        //if no data for other side in printData
                        //- nothing report
                        if (printDataToReturn.InstrumentData.Value(otherSide) == null
                            && !printDataToReturn.MeasurementResults.Any(m => m.Side == otherSide))
                        {
                            return null;
                        }

                        // The discarded side's setups, REM features, RECDs and audiograms are
                        // cleared and its results filtered out, while its instrument data and
                        // acoustic options stay. Example: Left discarded and results [Left 65,
                        // Right 65] leave [Right 65].
                        printDataToReturn.MeasurementSetups.Assign(sideToRemove, null);
                        printDataToReturn.RemFeatures.Assign(sideToRemove, null);
                        printDataToReturn.VerifitRECDs.Assign(sideToRemove, null);
                        printDataToReturn.Audiograms.Assign(sideToRemove, null);
                        printDataToReturn.MeasurementResults = Array.FindAll(printDataToReturn.MeasurementResults, m => m.Side != sideToRemove);
                    }
                    return printDataToReturn;
                default: // both sides discarded
                    return null;
            }
        }

        // Puts a new print container in place, replacing any earlier one.
        public void AddTempPrintContainer()
        {
            if (SessionData.TemporaryData == null)
            {
                SessionData.TemporaryData = new GenericSystemData();
            }

            SessionData.TemporaryData.SetBinauralValue(new VerifitTemporaryPrintData(), "VerifitTemporaryPrintData");
        }

        public void RemoveTempPrintData()
        {
            SessionData.TemporaryData?.RemoveBinauralValue("VerifitTemporaryPrintData");
        }

        // Copies only the sides reported by the input's StrictSides into a new container, which
        // replaces any earlier one.
        public void AddTempClientRECDData(Sideable<ClientRECDData> clientRECDData)
        {
            Logging?.Info("Create client RECD data in temporary session object.");
            if (this.SessionData.TemporaryData == null)
            {
                this.SessionData.TemporaryData = new GenericSystemData();
            }

            var tempClientRECD = new VerifitTemporaryClientRECDData();

            foreach (var side in clientRECDData.StrictSides())
            {
                tempClientRECD.ClientRECDData.Assign(side, clientRECDData.Value(side));
            }

            this.SessionData.TemporaryData.SetBinauralValue(tempClientRECD, "VerifitTemporaryClientRECDData");
        }

        public void RemoveTempClientRECDData()
        {
            this.SessionData.TemporaryData?.RemoveBinauralValue("VerifitTemporaryClientRECDData");
        }

        // Writes each side's delta into that side's VerifitTemporaryData, which must exist, as
        // created by AddTemporaryVerifitSessionData.
        public void SetVerifitDeltaGain(Galmeria.Phoenix.Sideable<Spectrum> delta)
        {
            foreach (var side in delta.StrictSides())
            {
                GetTemporaryData(side).VerifitDeltaGain = delta.Value(side);
            }
        }

        public Spectrum GetVerifitDeltaGain(StrictSide side)
        {
            return GetTemporaryData(side).VerifitDeltaGain;
        }

        private void LogMeasurementResultsSetInSession(HistoricalMeasurements result)
        {
            var measuredResults = result?.MeasurementResults;
            const string message = "Measurement result has been set in SessionData: ";
            LogResults(measuredResults, message);
        }

        private void LogLiveCurves(HistoricalMeasurements result)
        {
            var liveCurves = result?.LivePreview;
            const string message = "Live curves has been set in SessionData: ";
            this.LogResults(liveCurves, message);
        }

        // Builds the text only when debug logging is on and results exist, listing for each result
        // its side, input level and the spectrum types it holds.
        private void LogResults(VerifitMeasurementResult[] results, string logMsg)
        {
            if (Logging?.IsDebugEnabled == true && results != null)
            {
                var logMessage = new StringBuilder();
                logMessage.Append(logMsg);

                foreach (var result in results)
                {
                    var measurements = "No measurement";
                    if (result.Measurements != null)
                    {
                        measurements = string.Join(",", result.Measurements.Select(c => c.SpectrumType.ToString()));
                    }

                    var entry = Invariant($"Side = {result.Side}, Input Level = {result.InputLevelKey}, Measurements = {measurements} || ");
                    logMessage.AppendLine(entry);
                }

                Logging.Debug(logMessage.ToString());
            }
        }

        // Input results come first, then earlier Left and Right results at levels the input lacks
        // for that side. Example: stored Left 50, Left 65, Right 65 and input Left 65 give [new
        // Left 65, old Left 50, old Right 65].
        private static void MergeResults(HistoricalMeasurements target, List<VerifitMeasurementResult> input)
        {
            var mergedResults = new List<VerifitMeasurementResult>();
            mergedResults.AddRange(input);
            mergedResults.AddRange(GetExistingResultsOnDifferentLevels(StrictSide.Left, target, input));
            mergedResults.AddRange(GetExistingResultsOnDifferentLevels(StrictSide.Right, target, input));
            target.MeasurementResults = mergedResults.ToArray();
        }
        // Levels are compared per side only, so a new Left result never displaces a Right one at
        // the same level.
        private static IEnumerable<VerifitMeasurementResult> GetExistingResultsOnDifferentLevels(StrictSide side,
            HistoricalMeasurements target, List<VerifitMeasurementResult> input)
        {
            var newInputLevels = input
                .Where(c => c.Side == side)
                .Select(c => c.InputLevelKey).Distinct();
            return target.MeasurementResults.Where(c => c.Side == side)
                .Where(c => !newInputLevels.Contains(c.InputLevelKey));
        }

        // The gain matrix is copied so later edits of the live register do not alter InitialGain.
        private void AddGainSnapshot(GenericSystemData genericData, SessionData sessionData, ProgramId programId,
            StrictSide side)
        {            
            var gain = GetGain(sessionData, side, programId);
            if (gain != null)
            {
                var temporaryProgramData = new VerifitTemporaryProgramData() {InitialGain = gain.Copy() };
                Logging?.Info(Invariant($"Gain snapshot created for program = {programId} on {side} side."));
                LogProdRegsMatrix(gain);
                genericData.SetProgramValue(temporaryProgramData, side, programId, "VerifitTemporaryProgramData");
            }
        }

        // Only fills GainBeforeMeasurement into an entry made by StoreGainSnapshot; without such
        // an entry it logs an error and stores nothing.
        private void AddGainSnapshotBeforeMeasurement(SessionData sessionData, ProgramId programId, StrictSide side)
        {
            var genericData = this.SessionData.TemporaryData;
            var gain = GetGain(sessionData, side, programId);
            if (gain != null)
            {
                var temporaryProgramData = genericData.GetProgramValue(side, programId, "VerifitTemporaryProgramData") as VerifitTemporaryProgramData;
                if (temporaryProgramData != null)
                {
                    temporaryProgramData.GainBeforeMeasurement = gain.Copy();
                    genericData.SetProgramValue(temporaryProgramData, side, programId, "VerifitTemporaryProgramData");
                    this.Logging?.Info(Invariant($"Gain snapshot before measurement created for program = {programId} on {side} side."));
                    this.LogProdRegsMatrix(gain);
                } else
                {
                    this.Logging?.Error("There is no verifit temporary program data.");
                }
            }
        }

        // Shared loop for ApplyGain, DiscardGain and RestoreSnapshot: visits each program of each
        // given side that has a gain matrix and returns true when any call reported a change; null
        // or empty sides and a missing session return false.
        private bool ModifyProgramsSettings(StrictSide[] sides, Func<StrictSide, ProgramSetup, MatrixDoubleProdRegs, bool> modifyFunc)
        {
            if (ICollectionExtensions.IsNullOrEmpty(sides))
            {
                return false;
            }

            if (SessionData == null)
            {
                Logging?.Warn(Invariant($"Not possible to get session data"));
                return false;
            }

            var result = false;

            foreach (var side in sides)
            {
                var programSetups = SessionData.InstrumentSelection.Value(side).Programs.ProgramSetups;
                foreach (var programSetup in programSetups)
                {
                    var currentGain = GetGain(SessionData, side, programSetup.ProgramId);
                    if (currentGain != null)
                    {
                        // The non-short-circuit |= lets every program run even after one has
                        // returned true.
                        result |= modifyFunc.Invoke(side, programSetup, currentGain);
                    }
                }
            }

            return result;
        }

        // Clearing AdjustedGain after use means a second ApplyGain without a new DiscardGain
        // changes nothing and returns false.
        private bool ApplyGain(StrictSide side, ProgramSetup program,
            MatrixDoubleProdRegs currentGainInProgram)
        {
            bool result = false;
            var temporaryProgramData = this.SessionData.GetTemporaryProgramData(side, program.ProgramId);
            if (temporaryProgramData?.AdjustedGain != null)
            {
                Logging?.Info(Invariant($"Current gain in program {currentGainInProgram}"));
                Logging?.Info(Invariant($"Applying gain on {side} side, for program {program.ProgramId}"));

                double[][] snapshotGain = temporaryProgramData.AdjustedGain.Value.Copy();
                var newGainInSession = GetGain(SessionData, side, program.ProgramId);
                // GetGain returns the matrix object held in the session, so setting Value changes
                // the session's gain directly.
                newGainInSession.Value = snapshotGain;
                LogProdRegsMatrix(newGainInSession);

                temporaryProgramData.AdjustedGain = null;
                result = true;
            }

            return result;
        }

        private bool ApplyGainFromShapshotBeforeMeasurement(StrictSide side, ProgramSetup program,
            MatrixDoubleProdRegs currentGainInProgram)
        {
            var result = false;
            var temporaryProgramData = this.SessionData.GetTemporaryProgramData(side, program.ProgramId);
            if (temporaryProgramData?.GainBeforeMeasurement != null)
            {
                Logging?.Info(Invariant($"Current gain in program {program.ProgramId}"));
                this.LogProdRegsMatrix(currentGainInProgram);

                double[][] snapshotGain = temporaryProgramData.GainBeforeMeasurement?.Value?.Copy();
                if (snapshotGain != null)
                {
                    var newGainInSession = GetGain(this.SessionData, side, program.ProgramId);
                    newGainInSession.Value = snapshotGain;
                    Logging?.Info(Invariant($"Applying gain from before the measurement on {side} side, for program {program.ProgramId}"));
                    this.LogProdRegsMatrix(newGainInSession);

                    temporaryProgramData.GainBeforeMeasurement = null;
                    result = true;
                }
                else
                {
                    Logging?.Error("There was no gain snapshot from before the measurement.");
                }
            }
            else
            {
                Logging?.Error("There was no gain snapshot from before the measurement.");
            }
            return result;
        }

        // Needs InitialGain in the entry. Trace: initial gain I, user-adjusted gain G; DiscardGain
        // stores G as AdjustedGain and writes I, then ApplyGain writes G and clears AdjustedGain.
        private bool DiscardGain(StrictSide side, ProgramSetup program, MatrixDoubleProdRegs currentGainInProgram)
        {
            var result = false;
            var temporaryProgramData = this.SessionData.GetTemporaryProgramData(side, program.ProgramId);
            if (temporaryProgramData != null)
            {
                Logging?.Info(Invariant($"Current gain in program {currentGainInProgram}"));
                Logging?.Info(Invariant($"Discarding gain on {side} side, for program {program.ProgramId}"));

                temporaryProgramData.AdjustedGain = currentGainInProgram.Copy();

                double[][] snapshotGain = temporaryProgramData.InitialGain.Value.Copy();
                var newGainInSession = GetGain(SessionData, side, program.ProgramId);
                newGainInSession.Value = snapshotGain;
                LogProdRegsMatrix(newGainInSession);

                result = true;
            }

            return result;
        }

        // Looks up the side's prod regs for the program, then its program unit named "Gain" and
        // that unit's matrix named "Map"; returns null when the program or unit is missing, so
        // callers skip such programs.
        private static MatrixDoubleProdRegs GetGain(SessionData sessionData, StrictSide side, ProgramId programId)
        {
            var program = sessionData.HISystemConfiguration.HIProdRegs.Value(side)[programId];

            if (program == null)
            {
                return null;
            }

            var programUnit = program.ProgramUnits.FirstOrDefault(p => p.Name == "Gain");
            if (programUnit == null)
            {
                return null;
            }

            var matrixDoubleProdReg = programUnit.MatrixDouble.FirstOrDefault(p => p.Name == "Map");
            return matrixDoubleProdReg;
        }

        // Only when info logging is on, writes the matrix name and each row; a 2x2 matrix of 1, 2,
        // 3, 4 gives "ProdRegs name : Map. Values:  Row0 [1 2 ]  Row1 [3 4 ] ".
        private void LogProdRegsMatrix(MatrixDoubleProdRegs matrix)
        {
            if (Logging?.IsInfoEnabled == true)
            {
                var stringBuilder = new System.Text.StringBuilder();
                stringBuilder.Append(Invariant($"ProdRegs name : {matrix.Name}. Values: "));
                for (var i = 0; i < matrix.Value.Length; i++)
                {
                    stringBuilder.Append(Invariant($" Row{i} ["));
                    for (int j = 0; j < matrix.Value[i].Length; j++)
                    {
                        stringBuilder.Append(matrix.Value[i][j] + " ");
                    }
                    stringBuilder.Append("] ");
                }

                Logging.Info(stringBuilder.ToString());
            }
        }

        private void StoreMeasurementResultsSnapshot()
        {
            CopyGenericObject("HistoricalMeasurements", "HistoricalMeasurementsSnapshot");
        }

        private void RestoreMeasurementResultsSnapshot()
        {
            CopyGenericObject("HistoricalMeasurementsSnapshot", "HistoricalMeasurements");
        }

        private void StoreVerifitAudiogramsSnapshot()
        {
            CopyGenericObject("HistoricalAudiograms", "HistoricalAudiogramsSnapshot");
        }

        private void RestoreVerifitAudiogramsSnapshot()
        {
            CopyGenericObject("HistoricalAudiogramsSnapshot", "HistoricalAudiograms");
        }

        // Copies the stored object so source and target change independently; a missing source
        // removes the target, so a restore reflects that nothing had been stored. TemporaryData
        // must be non-null.
        private void CopyGenericObject(string source, string target)
        {
            var genericDataObject = SessionData.TemporaryData.GetBinauralValue(source)?.Copy();

            if (genericDataObject != null)
            {
                SessionData.TemporaryData.SetBinauralValue(genericDataObject, target);
            }
            else
            {
                SessionData.TemporaryData.RemoveBinauralValue(target);
            }
        }

        // Removes the whole entry, live preview included.
        private void RemoveMeasurementResults()
        {
            SessionData.TemporaryData?.RemoveBinauralValue("HistoricalMeasurements");
        }
    }
}
