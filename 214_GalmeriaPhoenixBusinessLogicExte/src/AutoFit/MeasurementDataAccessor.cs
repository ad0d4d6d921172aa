/*
 * Reads and updates the per-session state of real-ear AutoFit and Speechmapping measurements:
 * graph spectra, SII values, done and in-progress flags, corrections and dates. Each method
 * fetches either the AutoFitGraphData or the AutoFitManagerState object for the session through
 * GetTemporarySession, or writes directly into the patient's RealEarData and print data. Apart
 * from lazy service references, the single exported instance keeps no measurement state in its own
 * fields. Saving an aided measurement depends on the current aided origin being set beforehand,
 * because that origin picks the graph array and SII field to update. Marking an aided measurement
 * done copies the after-adjustment spectra into a "previous" set, which later seeds
 * before-adjustment curves and trims the initial input levels.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using AutoFitState = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.AutoFitManagerState;
using MeasurementMethod = Galmeria.Phoenix.BusinessLogic.MeasurementMethod;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    /// <summary>
    /// Exported as a singleton, so one instance serves every session; per-session data is always
    /// reached through the SessionData argument.
    /// </summary>
    [Export(new[] { typeof(IMeasurementDataAccessor) }, IsSingleton = true)]
    internal class MeasurementDataAccessor : CommonDataAccessor, IMeasurementDataAccessor
    {
        // Each dependency is held as a Lazy and resolved only on the first .Value access inside a
        // method, not at construction time.
        private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
        private readonly Lazy<ITargetSource> targetSource;
        private readonly Lazy<IAutoFitEngine> autoFitEngine;
        private readonly Lazy<IRealEarEngine> realEarEngine;

        // Logging is optional and defaults to null; the connection storages are passed to
        // CommonDataAccessor, which provides the REM and instrument connection checks used below.
        [ImportingConstructor]
        internal MeasurementDataAccessor(
            Lazy<IRemConnectionStorage> remConnectionStorage,
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
            Lazy<ITargetSource> targetSource,
            Lazy<IAutoFitEngine> autoFitEngine,
            Lazy<IRealEarEngine> realEarEngine,
            [Instance(IsOptional = true)] ILogging<MeasurementDataAccessor> logging = default(ILogging<MeasurementDataAccessor>))
            : base(remConnectionStorage, mediumConnectionStorage, logging)
        {
            this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
            this.targetSource = targetSource;
            this.autoFitEngine = autoFitEngine;
            this.realEarEngine = realEarEngine;
        }

        #region visible (read-only) AutoFit data
        
        // Builds a fresh per-side finish state from the temporary done flags. Aided-done maps to
        // IsAutomaticMeasurementDone and manual-trimming-done maps to IsManualMeasurementDone.
        public Sideable<AutoFitFinishState> GetFinishState(SessionData sessionData)
        {
            var finishState = new Sideable<AutoFitFinishState> { Left = new AutoFitFinishState(), Right = new AutoFitFinishState() };

            foreach (StrictSide side in finishState.StrictSides())
            {
                if (this.IsAidedMeasurementDone(sessionData).Value(side))
                {
                    finishState.Value(side).IsAutomaticMeasurementDone = true;
                }

                if (this.IsManualTrimmingDone(sessionData).Value(side))
                {
                    finishState.Value(side).IsManualMeasurementDone = true;
                }

                // When neither flag is set for a side, both fields are written false explicitly,
                // so the result never depends on the AutoFitFinishState defaults.
                if (!this.IsManualTrimmingDone(sessionData).Value(side) && !this.IsAidedMeasurementDone(sessionData).Value(side))
                {
                    finishState.Value(side).IsManualMeasurementDone = false;
                    finishState.Value(side).IsAutomaticMeasurementDone = false;
                }
            }

            return finishState;
        }

        #endregion

        #region Graphs gettters 

        // Returns the input and output unaided spectra for one side and procedure. SingleOrDefault
        // yields null when nothing matches, and throws if more than one spectrum matches.
        public MeasurementSpectrums GetUnaided(SessionData sessionData, StrictSide side, BusinessLogic.AutoFitProcedure procedure)
        {
            var temporaryData = GetTemporarySession<AutoFitGraphData>(sessionData);
            // If no unaided array exists yet, the ?. chain makes both input and output null, and
            // MeasurementSpectrums receives two nulls.
            var input = temporaryData.Unaided?.OfSide(side).Input().OfProcedure(procedure).SingleOrDefault();
            var output = temporaryData.Unaided?.OfSide(side).Output().OfProcedure(procedure).SingleOrDefault();

            return new MeasurementSpectrums(input, output);
        }

        // Same lookup as GetUnaided, further narrowed by input level, over the before-adjustment
        // spectra.
        public MeasurementSpectrums GetBeforeAdjustment(SessionData sessionData, StrictSide side, AutoFitInputLevel level, BusinessLogic.AutoFitProcedure procedure)
        {
            var temporaryData = GetTemporarySession<AutoFitGraphData>(sessionData);
            var input = temporaryData.BeforeAdjustment?.OfSide(side).OfLevel(level).Input().OfProcedure(procedure).SingleOrDefault();
            var output = temporaryData.BeforeAdjustment?.OfSide(side).OfLevel(level).Output().OfProcedure(procedure).SingleOrDefault();

            return new MeasurementSpectrums(input, output);
        }

        // Same lookup as GetBeforeAdjustment, over the after-adjustment spectra.
        public MeasurementSpectrums GetAfterAdjustment(SessionData sessionData, StrictSide side, AutoFitInputLevel level, BusinessLogic.AutoFitProcedure procedure)
        {
            var temporaryData = GetTemporarySession<AutoFitGraphData>(sessionData);
            var input = temporaryData.AfterAdjustment?.OfSide(side).OfLevel(level).Input().OfProcedure(procedure).SingleOrDefault();
            var output = temporaryData.AfterAdjustment?.OfSide(side).OfLevel(level).Output().OfProcedure(procedure).SingleOrDefault();

            return new MeasurementSpectrums(input, output);
        }

        // Returns the SII entries stored in the graph data.
        public SiiMeasurement[] GetSii(SessionData sessionData)
        {
            var temporaryData = GetTemporarySession<AutoFitGraphData>(sessionData);

            // When no SII array exists yet, SetDefaultSii builds empty entries for both sides at
            // every standard input level before the property is read, so a missing array is
            // replaced by defaults.
            if (temporaryData.SiiMeasurement == null)
            {
                this.SetDefaultSii(sessionData, new List<StrictSide> { StrictSide.Left, StrictSide.Right });
            }

            return temporaryData.SiiMeasurement;
        }
        #endregion

        #region Measurement state modification

        // True when either side has any unaided, aided or manual-trimming measurement flagged
        // done.
        public bool WereAnyChangesDone(SessionData sessionData)
        {
            return this.IsAnyMeasurementDone(sessionData, StrictSide.Left)
                   || this.IsAnyMeasurementDone(sessionData, StrictSide.Right);
        }

        // Short-circuits in order: aided, then manual trimming, then unaided; the later flag sets
        // are only read when the earlier ones are false.
        public bool IsAnyMeasurementDone(SessionData sessionData, StrictSide side)
        {
            return this.IsAidedMeasurementDone(sessionData).Value(side)
                   || this.IsManualTrimmingDone(sessionData).Value(side)
                   || this.IsUnaidedMeasurementDone(sessionData).Value(side);
        }

        // True if any StrictSide value has results according to the private overload: a stored
        // correction, or a manual measurement both selected and done.
        public bool HasAutoFitResults(SessionData sessionData)
        {
            return Enum
                .GetValues(typeof(StrictSide))
                .Cast<StrictSide>()
                .Any(side => HasAutoFitResults(sessionData, side));   
        }

        // Routes one spectrum into the graph array chosen by measurementType; unsupported types
        // throw in UpdateStateSpectrum.
        public void UpdateSpectrum(SessionData sessionData, AutoFitSpectrum autoFitSpectrum, MeasurementType measurementType)
        {
            UpdateStateSpectrum(GetTemporarySession<AutoFitGraphData>(sessionData),autoFitSpectrum, measurementType);
        }

        // Checks each side's patient real-ear correction; a missing RealEarData or side entry
        // counts as no correction.
        public bool HasAutoFitCorrection(SessionData sessionData)
        {
            return Enum.GetValues(typeof(StrictSide))
            .Cast<StrictSide>()
            .Any(side =>
            {
                var rea = sessionData.ClientData.ClinicalPatient.RealEarData;
                return rea?.Value(side)?.Correction != null;
            });
        }

        // Writes the correction both to the patient's real-ear data and, as a copy, to the
        // temporary AutoFit state. A null correction is allowed and clears both, since Copy is
        // only called through ?..
        public void SaveCorrection(SessionData sessionData, StrictSide side, Spectrum correction)
        {
            var autoFit = GetTemporarySession<AutoFitState>(sessionData);
            sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).Correction = correction;
            autoFit.Correction.Assign(side, correction?.Copy());
        }

        // Only the temporary state is updated here; the patient data is not touched. The
        // correction must not be null, because Copy is called on it directly.
        public void SaveSpeechmappingCorrection(SessionData sessionData, StrictSide side, Spectrum correction)
        {
            var autoFit = GetTemporarySession<AutoFitState>(sessionData);
            autoFit.Correction.Assign(side, correction.Copy());
        }

        // Reads the correction held in the temporary AutoFit state, which SaveCorrection,
        // SaveSpeechmappingCorrection or SaveReagToRealEarData may have set.
        public Spectrum GetSpeechmappingCorrection(SessionData sessionData, StrictSide side)
        {
            var autoFit = GetTemporarySession<AutoFitState>(sessionData);
            return autoFit.Correction.Value(side);
        }

        // Removes the REAG correction through the AutoFit engine for each side that has AutoFit
        // results, and reports which sides need represcription.
        public ReprescriptionCases RemoveCorrections(SessionData sessionData)
        {
            // The per-side need is captured before any removal, because removing a correction
            // changes what HasAutoFitResults returns.
            Sideable<bool> needReprescribe = new Sideable<bool> { Left = HasAutoFitResults(sessionData, StrictSide.Left), Right = HasAutoFitResults(sessionData, StrictSide.Right) };
            // A single case with cause AutoFitRemoved is always returned, even when no side needs
            // represcription; its Programs start empty.
            ReprescriptionCases represcriptionCases = new ReprescriptionCases()
            {
                Represcriptions = new[]
                {
                    new ReprescriptionCase(ReprescriptionCause.AutoFitRemoved, new Sideable<ProgramSlot[]>())
                }
            };

            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                if (needReprescribe.Value(side))
                {
                    this.autoFitEngine.Value.RemoveReagCorrection(sessionData, side);
                    // Marks the side for represcription of the AutoFit-programmed slot. Example:
                    // only Left has a correction, so Programs.Left becomes [AutoFitProgrammed] and
                    // Right stays unassigned.
                    represcriptionCases.Represcriptions.First().Programs.Assign(side, new [] { ProgramSlot.AutoFitProgrammed });
                }
            }

            return represcriptionCases;
        }

        // The pinched-tube flag is consulted by SetIsAidedMeasurementDone: while it is set,
        // marking aided done discards previous measurements instead of saving them.
        public void SetPinchedTubeWarningOccurred(SessionData sessionData, bool value)
        {
            GetTemporarySession<AutoFitState>(sessionData).IsPinchedTubeWarningOccurred = value;
        }

        public bool HasPinchedTubeWarningOccurred(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsPinchedTubeWarningOccurred;
        }

        #endregion

        #region AutoFit Measurement Method

        // Returns true only when a method was written to the REM device state. Requesting the
        // method that is already set is logged and ignored, and targetMeasurementMethod stays
        // null.
        public bool TrySetMeasurementMethod(SessionData sessionData, MeasurementMethod measurementMethod, out MeasurementMethod? targetMeasurementMethod)
        {
            bool isMeasurementMethodSet = false;
            targetMeasurementMethod = default(MeasurementMethod?);

            if (this.remDeviceStateDataAccessor.Value.GetMeasurementMethod(sessionData) == measurementMethod)
            {
                this.Log().Warn($"There was attempt to set {nameof(MeasurementMethod)}: {measurementMethod} which is already set. Call ignored...");
}
            else
            {
                // The supported list depends on the current REM procedure; see
                // GetSupportedMeasurementMethods.
                RemProcedure currentProcedure = this.GetRemProcedure(sessionData);
                MeasurementMethod[] supportedMeasurementMethods = GetSupportedMeasurementMethods(currentProcedure);
                targetMeasurementMethod = measurementMethod;

                // An unsupported request is replaced by the first supported method. Example: for a
                // procedure other than Speechmapping, requesting Pwt sets the single default enum
                // value instead.
                if (!supportedMeasurementMethods.Contains(measurementMethod))
                {
                    targetMeasurementMethod = supportedMeasurementMethods.FirstOrDefault();
                    this.Log().Warn(
                        $"Tried to set {measurementMethod} which is not supported for {currentProcedure}. {targetMeasurementMethod} will be set instead.");
                }

                if (targetMeasurementMethod.HasValue)
                {
                    this.remDeviceStateDataAccessor.Value.SetMesurementMethod(sessionData, targetMeasurementMethod.Value);
                    isMeasurementMethodSet = true;
                }
                else
                {
                    this.Log().Warn($"Tried to set null which as measurementMethod. Call Ignored.");
                }
            }

            return isMeasurementMethodSet;
        }

        // Speechmapping supports Unknown and Pwt. Every other procedure gets a one-element array
        // holding the enum's default (zero) value, because new MeasurementMethod[1] is
        // zero-initialized.
        public static MeasurementMethod[] GetSupportedMeasurementMethods(RemProcedure remProcedure)
        {
            return remProcedure != RemProcedure.Speechmapping
                ? new MeasurementMethod[1]
                : new[] { MeasurementMethod.Unknown, MeasurementMethod.Pwt };
        }

        #endregion

        #region Aided Measurements

        // Lists the sides on which an aided measurement may start; the list is empty when there is
        // no REM connection.
        public StrictSide[] CanStartAidedMeasurement(SessionData sessionData, GainAdjustmentMode adjustmentMode)
        {
            var sides = new List<StrictSide>();

            if (this.IsConnectedToRem(sessionData.SessionId))
            {
                var instrumentsConnected = this.AreInstrumentsConnected(sessionData.SessionId);
                var isUnaidedMeasurementDone = this.IsUnaidedMeasurementDone(sessionData);
                var procedure = this.GetRemProcedure(sessionData);
                var realEarData = sessionData.ClientData.ClinicalPatient.RealEarData;

                // Only InsertionGain counts as the AutoFit case; for it, an aided measurement
                // needs an unaided baseline first.
                bool isAutoFit = procedure == RemProcedure.InsertionGain;

                // A stored measured REUG only counts when it has at least one frequency and at
                // least one value; an empty curve is treated as absent.
                var hasMeasuredREUG = new Sideable<bool>
                {
                    Left = realEarData.Left.MeasuredREUG != null && realEarData.Left.MeasuredREUG.Frequencies.Any() && realEarData.Left.MeasuredREUG.Values.Any(),
                    Right = realEarData.Right.MeasuredREUG != null && realEarData.Right.MeasuredREUG.Frequencies.Any() && realEarData.Right.MeasuredREUG.Values.Any()
                };

                if (instrumentsConnected.Left)
                {
                    // Example: under InsertionGain, a connected left instrument with no unaided
                    // measurement done and no usable measured REUG is left out. Under any other
                    // procedure, a connection alone is enough.
                    if (!isAutoFit || isUnaidedMeasurementDone.Left || hasMeasuredREUG.Left)
                    {
                       sides.Add(StrictSide.Left);
                    }
                }

                if (instrumentsConnected.Right)
                {
                    if (!isAutoFit || isUnaidedMeasurementDone.Right || hasMeasuredREUG.Right)
                    {
                        sides.Add(StrictSide.Right);
                    }
                }

                // In Speechmapping with SII gain adjustment, the eligible sides are further
                // limited to those with a target supplied at the normal input level.
                if (procedure == RemProcedure.Speechmapping && adjustmentMode == GainAdjustmentMode.Sii)
                {
                    sides = this.SidesHavingAnyTarget(sides, sessionData, AutoFitInputLevel.Normal);
                }
            }

            return sides.ToArray();
        }

        // Sides whose measuring state reports a measurement in progress; the same check is used
        // for stopping unaided measurements.
        public StrictSide[] CanStopAidedMeasurement(SessionData sessionData)
        {
            return this.CanStopMeasurement(sessionData);
        }

        // Reads the selection from the patient's AutoFit print data; a missing print data object
        // or side entry yields false.
        public Sideable<bool> IsManualMeasurementSelected(SessionData sessionData)
        {
            return new Sideable<bool>
            {
                Left = sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Left?.IsManualMeasurementSelected ?? false,
                Right = sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Right?.IsManualMeasurementSelected ?? false
            };
        }

        // Collects, per side, the input levels at which automatic aided measurements exist,
        // ordered low, normal, high. Procedures other than AutoFit and Speechmapping throw.
        public Sideable<int[]> GetAutomaticMeasuredInputLevels(SessionData sessionData, RemProcedure remProcedure)
        {
            var inputLevels = new Sideable<List<int>> { Left = new List<int>(), Right = new List<int>() };

            switch (remProcedure)
            {
                // For AutoFit, each level number is taken from the print data field paired with a
                // non-null measured output. Example: low and high outputs present gives
                // [REAGInputLevelLow, REAGInputLevelHigh].
                case RemProcedure.AutoFit:
                    foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                    {
                        var printData = sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Value(side);

                        if (printData?.REAGMeasuredLowOutput != null)
                        {
                            inputLevels.Value(side).Add(printData.REAGInputLevelLow);
                        }

                        if (printData?.REAGMeasuredOutput != null)
                        {
                            inputLevels.Value(side).Add(printData.REAGInputLevel);
                        }

                        if (printData?.REAGMeasuredHighOutput != null)
                        {
                            inputLevels.Value(side).Add(printData.REAGInputLevelHigh);
                        }
                    }
                    
                    break;
                // For Speechmapping, the level number is read from the Id of the first output
                // spectrum in each of the low, normal and high aided measurement groups.
                case RemProcedure.Speechmapping:
                    foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                    {
                        var printData = sessionData?.ClientData.ClinicalPatient.SpeechmappingPrintData?.Value(side);

                        var low = printData?.AidedMeasurements?.Low()?.Output()?.ToArray();

                        if (low != null && low.Any())
                        {
                            var inputLevel = low.First().Id.InputLevelValue;
                            inputLevels.Value(side).Add(inputLevel);
                        }

                        var medium = printData?.AidedMeasurements?.Normal()?.Output()?.ToArray();

                        if (medium != null && medium.Any())
                        {
                            var inputLevel = medium.First().Id.InputLevelValue;
                            inputLevels.Value(side).Add(inputLevel);
                        }

                        var high = printData?.AidedMeasurements?.High()?.Output()?.ToArray();

                        if (high != null && high.Any())
                        {
                            var inputLevel = high.First().Id.InputLevelValue;
                            inputLevels.Value(side).Add(inputLevel);
                        }
                    }

                    break;
                default:
                    throw new ArgumentException($"Rem procedure {remProcedure} not implemented");
            }


            // Both lists are created up front, so each side always receives an array, empty when
            // nothing was measured.
            return new Sideable<int[]>()
            {
                Left = inputLevels.Left?.ToArray(),
                Right = inputLevels.Right?.ToArray()
            };
        }

        // Manual counterpart of GetAutomaticMeasuredInputLevels, using the REAG manual fields for
        // AutoFit and MPO output for Speechmapping.
        public Sideable<int[]> GetManualMeasuredInputLevels(SessionData sessionData, RemProcedure remProcedure)
        {
            var inputLevels = new Sideable<List<int>> { Left = new List<int>(), Right = new List<int>() };

            switch (remProcedure)
            {
                case RemProcedure.AutoFit:
                    foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                    {
                        var printData = sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Value(side);

                        if (printData?.REAGManualMeasuredLowOutput != null)
                        {
                            inputLevels.Value(side).Add(printData.REAGManualInputLevelLow);
                        }

                        if (printData?.REAGManualMeasuredOutput != null)
                        {
                            inputLevels.Value(side).Add(printData.REAGManualInputLevel);
                        }

                        if (printData?.REAGManualMeasuredHighOutput != null)
                        {
                            inputLevels.Value(side).Add(printData.REAGManualInputLevelHigh);
                        }
                    }

                    break;
                case RemProcedure.Speechmapping:
                    {
                        var printData = sessionData?.ClientData.ClinicalPatient.SpeechmappingPrintData;

                        foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                        {
                            var mpo = printData?.Value(side).AidedMeasurements?.Mpo().Output();

                            if (mpo != null && mpo.Any())
                            {
                                // Any MPO output reports the fixed level 90. This is the same
                                // value that SaveAidedMeasurementToTemporaryData excludes from SII
                                // bookkeeping.
                                inputLevels.Value(side).Add(90);
                            }
                        }

                        break;
                    }
                default:
                    throw new ArgumentException($"Rem procedure {remProcedure} not implemented");
            }

            return new Sideable<int[]>()
            {
                Left = inputLevels.Left?.ToArray(),
                Right = inputLevels.Right?.ToArray()
            };
        }

        // For each side, removes the before- and after-adjustment spectra of the given procedure
        // at the given levels, and optionally the previous after-adjustment ones.
        public void ClearAutomaticMeasurement(SessionData sessionData, BusinessLogic.AutoFitProcedure procedure, List<StrictSide> sides, List<int> inputLevels, bool clearPreviousMeasurements = false)
        {
            foreach (StrictSide side in sides)
            {
                this.ClearAided(sessionData, AidedMeasurementOrigin.BeforeAdjustment, side, procedure, inputLevels);
                this.ClearAided(sessionData, AidedMeasurementOrigin.AfterAdjustment, side, procedure, inputLevels);
                if (clearPreviousMeasurements)
                {
                    this.ClearAided(sessionData, AidedMeasurementOrigin.PreviousAfterAdjustment, side, procedure, inputLevels);
                }
                // The post-adjustment date is reset to DateTime.MinValue even when only some
                // levels were cleared.
                this.SetReagPostDate(sessionData, DateTime.MinValue, side);
            }
        }

        // Manual spectra are always cleared under the AutoFit procedure, whatever procedure is
        // active.
        public void ClearManualMeasurement(SessionData sessionData, List<StrictSide> sides, List<int> inputLevels)
        {
            foreach (StrictSide side in sides)
            {
                this.ClearAided(sessionData, AidedMeasurementOrigin.Manual, side, BusinessLogic.AutoFitProcedure.AutoFit, inputLevels);
            }
        }

        // Passing false to SetIsManualTrimmingDone does not remove previous measurements; only
        // true does.
        public void ResetManualMeasurementFlagsAndDate(SessionData sessionData, List<StrictSide> sides)
        {
            foreach (StrictSide side in sides)
            {
                this.SetIsManualTrimmingDone(sessionData, side, false);
                this.SetIsAidedManualMeasurementDone(sessionData, side, false);
                this.SetReagManualDate(sessionData, DateTime.MinValue, side);
            }
        }

        public void SetIsAidedManualMeasurementInProgress(SessionData sessionData, bool value)
        {
            GetTemporarySession<AutoFitState>(sessionData).IsAidedManualMeasurementInProgress = value;
        }

        public bool IsAidedManualMeasurementInProgress(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsAidedManualMeasurementInProgress;
        }

        // Assign is used without a null check, so IsAidedManualMeasurementDone must already exist.
        // SetDefaultIsAidedMeasurementDone creates it.
        public void SetIsAidedManualMeasurementDone(SessionData sessionData, StrictSide side, bool value)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);
            autoFitData.IsAidedManualMeasurementDone.Assign(side, value);
        }

        // Setting manual trimming done also clears the previous after-adjustment spectra, so those
        // curves are no longer used to seed before-adjustment data or to skip initial levels.
        public void SetIsManualTrimmingDone(SessionData sessionData, StrictSide side, bool value)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);
            autoFitData.IsManualTrimmingDone.Assign(side, value);
            if (value)
            {
                this.RemovePreviousMeasurements(sessionData);
            }
        }

        public Sideable<bool> IsManualTrimmingDone(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsManualTrimmingDone;
        }

        // Adds the side only if it is absent, so each side appears at most once.
        public void AddSideToReprescribeForSpeechmapping(SessionData sessionData, StrictSide side)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);
            if (!autoFitData.SidesToReprescribeForSpeechmapping.Contains(side))
            {
                autoFitData.SidesToReprescribeForSpeechmapping.Add(side);
            }
        }

        public void RemoveSideToReprescribeForSpeechmapping(SessionData sessionData, StrictSide side)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);
            autoFitData.SidesToReprescribeForSpeechmapping.Remove(side);
        }

        // ToArray returns a separate array, so callers cannot change the stored collection through
        // the result.
        public StrictSide[] SidesToReprescribeForSpeechmapping(SessionData sessionData)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);
            return autoFitData.SidesToReprescribeForSpeechmapping.ToArray();
        }

        public void SetIsAidedAutomaticMeasurementInProgress(SessionData sessionData, bool value)
        {
            GetTemporarySession<AutoFitState>(sessionData).IsAidedAutomaticMeasurementInProgress = value;
        }

        public bool IsAidedAutomaticMeasurementInProgress(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsAidedAutomaticMeasurementInProgress;
        }

        // Copies previous after-adjustment Speechmapping spectra into the before-adjustment array
        // for each side and input level.
        public void UpdatePreviousMeasurement(SessionData sessionData, StrictSide[] sides,
            int[] inputLevels)
        {
            var autoFitSpectrumList = new List<AutoFitSpectrum>();
            var autoFitData = GetTemporarySession<AutoFitGraphData>(sessionData);

            foreach (var side in sides)
            {
                foreach (var inputLevel in inputLevels)
                {
                    var previousAfterAutoFitIn = autoFitData.PreviousAfterAdjustment
                        ?.OfLevelValue(inputLevel)
                        .OfProcedure(BusinessLogic.AutoFitProcedure.Speechmapping)
                        .OfSide(side)
                        .Input();

                    var previousAfterAutoFitOut = autoFitData.PreviousAfterAdjustment
                        ?.OfLevelValue(inputLevel)
                        .OfProcedure(BusinessLogic.AutoFitProcedure.Speechmapping)
                        .OfSide(side)
                        .Output();

                    // A spectrum is copied only when exactly one matches. Example: for Left at one
                    // level, one input and one output are both copied; if two inputs matched, no
                    // input is copied for that level.
                    if (previousAfterAutoFitIn != null && previousAfterAutoFitIn.Length == 1)
                    {
                        autoFitSpectrumList.Add(previousAfterAutoFitIn[0]);
                    }

                    if (previousAfterAutoFitOut != null && previousAfterAutoFitOut.Length == 1)
                    {
                        autoFitSpectrumList.Add(previousAfterAutoFitOut[0]);
                    }
                }
            }

            // An empty list leaves the before-adjustment array unchanged.
            UpdateSpectrums(autoFitData, autoFitSpectrumList, MeasurementType.AidedBeforeAdjustment);
        }

        // Assigns an empty array rather than null, so later ?. lookups on PreviousAfterAdjustment
        // walk an empty set.
        public void RemovePreviousMeasurements(SessionData sessionData)
        {
            var autoFitData = GetTemporarySession<AutoFitGraphData>(sessionData);
            autoFitData.PreviousAfterAdjustment = Array.Empty<AutoFitSpectrum>();
        }   

        // Starts from the turbo or the standard level list and drops each level that every
        // requested side already has as a previous after-adjustment Speechmapping output.
        public int[] GetInitialMeasurementInputLevels(SessionData sessionData, StrictSide[] sides, bool turboMode)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            var inputLevels = turboMode ? GetTurboInputLevels().ToList() : GetStandardInputLevels(sessionData).ToList();
            var skippedInputLevels = new List<int>();

            foreach (StrictSide side in sides)
            {
                var previousAfterSpectrums = autoFit.PreviousAfterAdjustment?.OfProcedure(BusinessLogic.AutoFitProcedure.Speechmapping).OfSide(side).Output();

                if(previousAfterSpectrums == null)
                {
                    continue;
                }

                previousAfterSpectrums.ForEach(x => skippedInputLevels.Add(x.Id.InputLevelValue));
            }

            // A level is dropped only when its count equals the number of sides. Example: sides
            // [Left, Right], Left has 65, Right has 65 and 80: 65 counts 2 and is removed, 80
            // counts 1 and is kept.
            foreach (int inputLevel in skippedInputLevels
                .GroupBy(x => x)
                .Where(y => y.Count() == sides.Length)
                .Select(z => z.Key))
            {
                // List.Remove drops only the first occurrence of the level.
                inputLevels.Remove(inputLevel);
            }

            return inputLevels.ToArray();
        }

        // True while either the automatic or the manual aided measurement is flagged in progress.
        public bool IsAidedMeasurementInProgress(SessionData sessionData)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);
            return autoFitData.IsAidedAutomaticMeasurementInProgress || autoFitData.IsAidedManualMeasurementInProgress;
        }

        public void SetIsLastMeasurementInAutomaticFlow(SessionData sessionData, bool value)
        {
            GetTemporarySession<AutoFitState>(sessionData).IsLastMeasurementInAutomaticFlow = value;
        }

        public bool IsLastMeasurementInAutomaticFlow(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsLastMeasurementInAutomaticFlow;
        }

        // Records the per-side aided-done flag and keeps or discards the previous after-adjustment
        // spectra accordingly.
        public void SetIsAidedMeasurementDone(SessionData sessionData, StrictSide side, bool value)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);

            // The flag set is created on first use, so Assign has a target.
            if (autoFitData.IsAidedMeasurementDone == null)
            {
                autoFitData.IsAidedMeasurementDone = new Sideable<bool>();
            }

            autoFitData.IsAidedMeasurementDone.Assign(side, value);

            // Only a true value with no pinched-tube warning copies the after-adjustment spectra
            // into the previous set. Setting false, or setting true after a warning, empties the
            // previous set instead.
            if (value && !this.HasPinchedTubeWarningOccurred(sessionData))
            {
                this.SetPreviousAfterMeasurement(sessionData);
            }
            else
            {
                this.RemovePreviousMeasurements(sessionData);
            }
        }

        // Resets the aided, manual trimming and manual aided done flags to new per-side values;
        // the unaided flags are not touched.
        public void SetDefaultIsAidedMeasurementDone(SessionData sessionData)
        {
            var autoFitData = GetTemporarySession<AutoFitState>(sessionData);
            autoFitData.IsAidedMeasurementDone = new Sideable<bool>();
            autoFitData.IsManualTrimmingDone= new Sideable<bool>();
            autoFitData.IsAidedManualMeasurementDone = new Sideable<bool>();
        }

        public Sideable<bool> IsAidedMeasurementDone(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsAidedMeasurementDone;
        }

        // Stores aided spectra in the graph array matching the current aided origin, then updates
        // SII values and the REAG dates. SetCurrentReagMeasurement must have set an origin other
        // than None beforehand, or GetMeasurementType throws.
        public void SaveAidedMeasurementToTemporaryData(SessionData sessionData,
            List<AutoFitSpectrum> autoFitSpectrums, StrictSide side, int inputLevel, int? unaidedSii = null, int? aidedSii = null)
        {
            // The REM procedure is converted to an AutoFit procedure because a manual origin maps
            // differently under Speechmapping.
            var autoFitProcedure = AutoFitConverter.ToAutoFitProcedure(this.GetRemProcedure(sessionData));
            var currentReagMeasurement = this.CurrentReagMeasurement(sessionData);
            var state = GetMeasurementType(currentReagMeasurement, autoFitProcedure);
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);

            // Save AutoFit data
            UpdateSpectrums(autoFit, autoFitSpectrums, state);

            // Save SII data
            if (inputLevel != 90)
            {
                // Creates an empty array first so that the lookup and the append below can work on
                // an array that exists.
                if (autoFit.SiiMeasurement == null)
                {
                    autoFit.SiiMeasurement = Array.Empty<SiiMeasurement>();
                }

                // Finds the entry that Equals a probe holding only the side and level value.
                SiiMeasurement sii = autoFit.SiiMeasurement?.FirstOrDefault(x => x.Equals(new SiiMeasurement { Side = side, LevelValue = inputLevel }));
                // When no entry exists, a new one is appended by rebuilding the array. Later field
                // writes still reach the stored entry, because the same object is referenced.
                if (sii == null)
                {
                    sii = new SiiMeasurement
                    {
                        Side = side,
                        Level = AutoFitConverter.ConvertToAutoFitInputLevel(inputLevel).ToString(),
                        LevelValue = inputLevel
                    };
                    var newSiiList = autoFit.SiiMeasurement.ToList();
                    newSiiList.Add(sii);
                    autoFit.SiiMeasurement = newSiiList.ToArray();
                }

                // Unaided SII is overwritten only when a value is passed; a null argument keeps
                // the stored value.
                sii.Unaided = unaidedSii ?? sii.Unaided;

                // Before-adjustment results go to InitialAided and after-adjustment results go to
                // ValidationAided. A manual origin under AutoFit maps to Manual and updates
                // neither.
                if (state == MeasurementType.AidedBeforeAdjustment)
                {
                    sii.InitialAided = aidedSii ?? sii.InitialAided;
                }
                else if (state == MeasurementType.AidedAfterAdjustment)
                {
                    sii.ValidationAided = aidedSii ?? sii.ValidationAided;
                }
            }

            // The post date follows the after-adjustment origin, and the manual date follows the
            // manual origin; a before-adjustment origin updates no date.
            if (currentReagMeasurement == AidedMeasurementOrigin.AfterAdjustment)
            {
                autoFit.ReagPostDate.Assign(side, DateTime.Now);
            }

            if (currentReagMeasurement == AidedMeasurementOrigin.Manual)
            {
                autoFit.ReagManualDate.Assign(side, DateTime.Now);
            }
        }

        // Replaces the SII entries of the given sides with blank entries, one per standard input
        // level; entries of the other side are kept.
        public void SetDefaultSii(SessionData sessionData, List<StrictSide> sides)
        {
            var inputLevels = GetStandardInputLevels(sessionData);
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);

            if (autoFit.SiiMeasurement == null)
            {
                autoFit.SiiMeasurement = Array.Empty<SiiMeasurement>();
            }

            // Example: sides [Left] with three standard levels removes all Left entries and
            // appends three new Left entries that carry only Level, LevelValue and Side.
            autoFit.SiiMeasurement = autoFit.SiiMeasurement.Where(x => !sides.Contains(x.Side)).ToArray();
            var newList = autoFit.SiiMeasurement.ToList();

            foreach (StrictSide side in sides)
            {
                foreach (int inputLevel in inputLevels)
                {
                    var sii = new SiiMeasurement
                    {
                        Level = AutoFitConverter.ConvertToAutoFitInputLevel(inputLevel).ToString(),
                        LevelValue = inputLevel,
                        Side = side
                    };

                    newList.Add(sii);
                }
            }

            autoFit.SiiMeasurement = newList.ToArray();
        }

        // For each input level, removes from the array chosen by the origin the spectra matching
        // the side, level and procedure; an empty level list changes nothing.
        public void ClearAided(SessionData sessionData, AidedMeasurementOrigin measurementOrigin, StrictSide side,
            BusinessLogic.AutoFitProcedure procedure, List<int> inputLevels)
        {
            AutoFitGraphData autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            foreach (var inputLevel in inputLevels)
            {
                switch (measurementOrigin)
                {
                    case AidedMeasurementOrigin.BeforeAdjustment:
                        autoFit.BeforeAdjustment = CommonDataAccessor.ClearSpectrum(autoFit.BeforeAdjustment, autoFit.BeforeAdjustment?.OfSide(side).OfLevelValue(inputLevel).OfProcedure(procedure));
                        break;
                    case AidedMeasurementOrigin.AfterAdjustment:
                        autoFit.AfterAdjustment = CommonDataAccessor.ClearSpectrum(autoFit.AfterAdjustment, autoFit.AfterAdjustment?.OfSide(side).OfLevelValue(inputLevel).OfProcedure(procedure));
                        break;
                    case AidedMeasurementOrigin.PreviousAfterAdjustment:
                        autoFit.PreviousAfterAdjustment = CommonDataAccessor.ClearSpectrum(autoFit.PreviousAfterAdjustment, autoFit.PreviousAfterAdjustment?.OfSide(side).OfLevelValue(inputLevel).OfProcedure(procedure));
                        break;
                    case AidedMeasurementOrigin.Manual:
                        autoFit.Manual = CommonDataAccessor.ClearSpectrum(autoFit.Manual, autoFit.Manual?.OfSide(side).OfLevelValue(inputLevel).OfProcedure(procedure));
                        break;
                    // None is accepted and leaves all arrays unchanged.
                    case AidedMeasurementOrigin.None:
                        //Do nothing
                        break;
                    // Any other origin value throws, reported against the inputLevels parameter
                    // name.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(inputLevels), $"{measurementOrigin} is an unknown option");
                }
            }
        }

        public void SetReagPostDate(SessionData sessionData, DateTime dateTime, StrictSide side)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            autoFit.ReagPostDate.Assign(side, dateTime);
        }

        // DateTime.MinValue is the value ResetManualMeasurementFlagsAndDate writes to reset this
        // date.
        public void SetReagManualDate(SessionData sessionData, DateTime dateTime, StrictSide side)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            autoFit.ReagManualDate.Assign(side, dateTime);
        }

        // Copies the temporary correction to the patient's real-ear data and stamps the
        // modification date with DateTime.Now.
        public void SaveReagToRealEarData(SessionData sessionData, StrictSide side, bool applyMeasurement, bool applyManualMeasurement, bool isManualMeasurementSelected)
        {
            // Despite the local name, this reads the manual aided measurement done flag for the
            // side.
            var isManualSelected = this.IsAidedManualMeasurementDone(sessionData).Value(side);
            var autoFit = GetTemporarySession<AutoFitState>(sessionData);

            // Applies when the automatic measurement is applied, or when a manual measurement is
            // applied and was done for the side. The stored correction may be null if none was
            // saved.
            if ((applyManualMeasurement && isManualSelected) || applyMeasurement)
            {
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).REAGModificationDate = DateTime.Now;
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).Correction = autoFit.Correction.Value(side);
            }

            // Manual selection alone refreshes the date without changing the correction.
            if (isManualMeasurementSelected)
            {
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).REAGModificationDate = DateTime.Now;
            }
        }

        // This origin decides where SaveAidedMeasurementToTemporaryData stores spectra and SII
        // values.
        public AidedMeasurementOrigin CurrentReagMeasurement(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).CurrentAidedMeasurementOrigin;
        }

        public void SetCurrentReagMeasurement(SessionData sessionData, AidedMeasurementOrigin value)
        {
            GetTemporarySession<AutoFitState>(sessionData).CurrentAidedMeasurementOrigin = value;
        }

        // For each listed side, clears the patient correction and resets the REAG modification
        // date to DateTime.MinValue.
        public void RemoveAutomaticReagFromRealEarData(SessionData sessionData, List<StrictSide> sides)
        {
            foreach (StrictSide side in sides)
            {
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).Correction = null;
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).REAGModificationDate = DateTime.MinValue;
            }
        }

        #endregion

        #region Unaided Measurements

        // Lists every side with a connected instrument while the REM is connected; no done flags
        // or targets are checked, unlike the aided case.
        public StrictSide[] CanStartUnaidedMeasurement(SessionData sessionData)
        {
            var sides = new List<StrictSide>();

            if (this.IsConnectedToRem(sessionData.SessionId))
            {
                var instrumentsConnected = this.AreInstrumentsConnected(sessionData.SessionId);

                if (instrumentsConnected.Left)
                {
                    sides.Add(StrictSide.Left);
                }

                if (instrumentsConnected.Right)
                {
                    sides.Add(StrictSide.Right);
                }
            }
            return sides.ToArray();
        }

        public StrictSide[] CanStopUnaidedMeasurement(SessionData sessionData)
        {
            return this.CanStopMeasurement(sessionData);
        }

        // Probe guide measurement uses exactly the same rule as an unaided measurement.
        public StrictSide[] CanStartProbeGuideMeasurement(SessionData sessionData)
        {
            return CanStartUnaidedMeasurement(sessionData);
        }

        // The flag set is created on first use so that Assign has a target.
        public void SetIsUnaidedMeasurementDone(SessionData sessionData, StrictSide side, bool value)
        {
            var autoFits = GetTemporarySession<AutoFitState>(sessionData);

            if (autoFits.IsUnaidedMeasurementDone == null)
            {
                autoFits.IsUnaidedMeasurementDone = new Sideable<bool>();
            }

            autoFits.IsUnaidedMeasurementDone.Assign(side, value);
        }

        public void SetDefaultIsUnaidedMeasurementDone(SessionData sessionData)
        {
            var autoFits = GetTemporarySession<AutoFitState>(sessionData);
            autoFits.IsUnaidedMeasurementDone = new Sideable<bool>();
        }

        public Sideable<bool> IsUnaidedMeasurementDone(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsUnaidedMeasurementDone;
        }

        // Stamps the unaided date with DateTime.Now, whereas SetInitialReugDate copies the
        // patient's stored REUG date.
        public void SetUnaidedDate(SessionData sessionData, StrictSide side)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            autoFit.ReugDate.Assign(side, DateTime.Now);
        }

        // Removes every unaided spectrum of the side and procedure, at all levels.
        public void ClearUnaided(SessionData sessionData, StrictSide side, BusinessLogic.AutoFitProcedure procedure)
        {
            AutoFitGraphData autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            autoFit.Unaided = CommonDataAccessor.ClearSpectrum(autoFit.Unaided, autoFit.Unaided?.OfSide(side).OfProcedure(procedure));
        }

        // Stores, for each side present in remData, the measured REUG as output minus input, marks
        // its origin as measured and stamps it with the current time.
        public void SaveReugToRealEarData(SessionData sessionData, Sideable<RemData> remData)
        {
            foreach (StrictSide side in remData.StrictSides())
            {
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).MeasuredREUG = SpectrumSubstract(remData.Value(side).OutputSpectrum, remData.Value(side).InputSpectrum);
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).DataOriginREUG = RealEarDataOrigin.Measured;
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).ModificationDateREUG = DateTime.Now;
            }
        }

        // Returns the initial REUG with each side smoothed by the long-term post-processing
        // algorithm.
        public Sideable<Spectrum> GetInitialReug(SessionData sessionData)
        {
            var reug = this.InitialReug(sessionData);

            // Only curves with more than one frequency are processed; a null or single-point curve
            // is returned unchanged.
            if (reug.Left != null && reug.Left.Frequencies.Count() > 1)
            {
                reug.Left = this.autoFitEngine.Value.PostProcessingCurve(reug.Left, ProcessingMethod.LongTermAlgorithm);
            }

            if (reug.Right != null && reug.Right.Frequencies.Count() > 1)
            {
                reug.Right = this.autoFitEngine.Value.PostProcessingCurve(reug.Right, ProcessingMethod.LongTermAlgorithm);
            }

            return reug;
        }

        public void SetInitialReug(SessionData sessionData, Spectrum spectrum, StrictSide side)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            autoFit.ReugInitial.Assign(side, spectrum);
        }

        public Sideable<Spectrum> InitialReug(SessionData sessionData)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            return autoFit.ReugInitial;
        }

        // Copies ModificationDateREUG from the patient's real-ear data for the side into the graph
        // data's REUG date.
        public void SetInitialReugDate(SessionData sessionData, StrictSide side)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);
            autoFit.ReugDate.Assign(side, sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).ModificationDateREUG);
        }

        // Requests a predicted REUG from the real-ear engine for each side with a selected
        // instrument. A side without an instrument key is left unassigned.
        public Sideable<Spectrum> GetPredictedReug(SessionData sessionData)
        {
            var spectrums = new Sideable<Spectrum>();

            foreach (StrictSide side in (System.Enum.GetValues(typeof(StrictSide))))
            {
                var instrumentKey = sessionData.InstrumentSelection.Value(side)?.InstrumentKey;

                if (instrumentKey != null)
                {
                    // The rationale name comes from program A of the side's instrument selection,
                    // and the prediction uses the 0-degree free-field angle.
                    var rational = sessionData.InstrumentSelection.Value(side)?.Programs[ProgramId.ProgramA].RationaleName;
                    int ageInMonths = sessionData.ClientData.ClinicalPatient.AgeInMonths;
                    var spectrum = this.realEarEngine.Value.GetPredictedREUG(instrumentKey, ageInMonths, rational, FreeFieldAngle.E0Deg);

                    if (side == StrictSide.Left)
                    {
                        spectrums.Left = spectrum;
                    }
                    else
                    {
                        spectrums.Right = spectrum;
                    }
                }
            }

            return spectrums;
        }

        #endregion

        #region Private Helper methods

        // A side has results when its real-ear correction is set, or when its AutoFit print data
        // has a manual measurement both selected and done. Missing data along either path counts
        // as false.
        private static bool HasAutoFitResults(SessionData session, StrictSide side)
        {
            return session.ClientData.ClinicalPatient.RealEarData?.Value(side)?.Correction != null
                   || ((session.ClientData.ClinicalPatient.AutoFitPrintData?.Value(side)
                            ?.IsManualMeasurementSelected == true)
                       && (session.ClientData.ClinicalPatient.AutoFitPrintData?.Value(side)
                            ?.IsManualMeasurementDone == true));
        }

        // Subtracts the second spectrum's values from the first's and keeps the first's
        // frequencies. Example: values [20, 25] minus [5, 5] gives [15, 20].
        private static Spectrum SpectrumSubstract(Spectrum firstSpectrum, Spectrum secondSpectrum)
        {
            // Spectra with different frequency counts throw InvalidOperationException.
            if (firstSpectrum.Frequencies.Length != secondSpectrum.Frequencies.Length)
            {
                throw new InvalidOperationException();
            }

            var spectrum = new Spectrum()
            {
                Frequencies = new double[firstSpectrum.Frequencies.Length],
                Values = new double[firstSpectrum.Frequencies.Length]
            };

            for (int i = 0; i < firstSpectrum.Values.Length; i++)
            {
                spectrum.Values[i] = firstSpectrum.Values[i] - secondSpectrum.Values[i];
                spectrum.Frequencies[i] = firstSpectrum.Frequencies[i];
            }

            return spectrum;
        }

        // Keeps the given order and only the sides for which the target source reports a target at
        // the given level.
        private List<StrictSide> SidesHavingAnyTarget(List<StrictSide> sides, SessionData sessionData, AutoFitInputLevel inputLevel)
        {
            return sides.Where(side => this.targetSource.Value.IsTargetSupplied(sessionData, inputLevel, side)).ToList();
        }

        private StrictSide[] CanStopMeasurement(SessionData sessionData)
        {
            return this.SidesHavingMeasurementInProgress(sessionData).ToArray();
        }

        // Reads the measuring state from the connection storage and returns Left before Right.
        private List<StrictSide> SidesHavingMeasurementInProgress(SessionData sessionData)
        {
            var sides = new List<StrictSide>();
            var measuringState = GetMeasuringState(sessionData);

            if (measuringState.SidesInProgress.Left)
            {
                sides.Add(StrictSide.Left);
            }

            if (measuringState.SidesInProgress.Right)
            {
                sides.Add(StrictSide.Right);
            }

            return sides;
        }

        private Sideable<bool> IsAidedManualMeasurementDone(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitState>(sessionData).IsAidedManualMeasurementDone;
        }

        // Applies UpdateStateSpectrum to each spectrum in list order with the same measurement
        // type.
        private static void UpdateSpectrums(AutoFitGraphData state, List<AutoFitSpectrum> autoFitSpectrums, MeasurementType measurementType)
        {
            foreach (AutoFitSpectrum stateSpectrumToUpdate in autoFitSpectrums)
            {
                UpdateStateSpectrum(state, stateSpectrumToUpdate, measurementType);
            }
        }

        // Replaces the array for the measurement type with the result of UpdateSpectrumArray; a
        // type without an array throws ArgumentOutOfRangeException.
        private static void UpdateStateSpectrum(AutoFitGraphData state, AutoFitSpectrum spectrumToUpdate, MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.Unaided:
                    state.Unaided = CommonDataAccessor.UpdateSpectrumArray(state.Unaided, spectrumToUpdate);
                    break;
                case MeasurementType.AidedBeforeAdjustment:
                    state.BeforeAdjustment = CommonDataAccessor.UpdateSpectrumArray(state.BeforeAdjustment, spectrumToUpdate);
                    break;
                case MeasurementType.AidedAfterAdjustment:
                    state.AfterAdjustment = CommonDataAccessor.UpdateSpectrumArray(state.AfterAdjustment, spectrumToUpdate);
                    break;
                case MeasurementType.Manual:
                    state.Manual = CommonDataAccessor.UpdateSpectrumArray(state.Manual, spectrumToUpdate);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(measurementType), $"{measurementType} is not a known measurement type");
            }
        }

        // Merges every current after-adjustment spectrum into the previous after-adjustment set;
        // called only when an aided measurement is marked done without a pinched-tube warning.
        private void SetPreviousAfterMeasurement(SessionData sessionData)
        {
            var autoFit = GetTemporarySession<AutoFitGraphData>(sessionData);

            foreach (var autoFitSpectrum in autoFit.AfterAdjustment)
            {
                autoFit.PreviousAfterAdjustment = CommonDataAccessor.UpdateSpectrumArray(autoFit.PreviousAfterAdjustment, autoFitSpectrum);
            }
        }

        // Maps the aided origin to the graph array type: before-adjustment to
        // AidedBeforeAdjustment, after-adjustment to AidedAfterAdjustment.
        private static MeasurementType GetMeasurementType(AidedMeasurementOrigin origin, BusinessLogic.AutoFitProcedure procedure)
        {
            if (origin == AidedMeasurementOrigin.BeforeAdjustment)
            {
                return MeasurementType.AidedBeforeAdjustment;
            }

            if (origin == AidedMeasurementOrigin.AfterAdjustment)
            {
                return MeasurementType.AidedAfterAdjustment;
            }

            // A manual origin is stored as after-adjustment under Speechmapping and as Manual
            // otherwise.
            if (origin == AidedMeasurementOrigin.Manual)
            {
                return procedure == BusinessLogic.AutoFitProcedure.Speechmapping
                    ? MeasurementType.AidedAfterAdjustment
                    : MeasurementType.Manual;
            }

            // None, PreviousAfterAdjustment or any other origin throws ArgumentException.
            throw new ArgumentException($"{origin} is not one of expected value", nameof(origin));
        }
        #endregion
    }
}
