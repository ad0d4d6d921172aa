/*
 * Per-session AutoFit state kept in the session data store. It holds the chosen REM module,
 * procedure and method; progress flags for the automatic and manual aided flows; per-side
 * measurement and calibration flags; and snapshots of corrections, print data and instrument
 * configuration. Per-side values live in Sideable containers that each start as a fresh instance.
 * Copy builds a separate instance property by property: it calls Copy on nested objects and
 * rebuilds the arrays, lists, dictionary and Sideable containers, so the copy and the original
 * share none of these containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.AutoFitPrintData;
    /// <summary>
    /// Saved in session data store, contains data linked to the AutoFitProgram
    /// </summary>
    [SessionDataContract]
    public class AutoFitManagerState : IGenericDataObject
    {
        /// <summary>
        /// Copy rebuilds this object from IsStandalone, ModuleId, ModuleName and MaxSPL only, and a
        /// null configuration stays null.
        /// </summary>
        public RemModuleConfiguration RemModuleConfiguration { get; set; }

        public Galmeria.Phoenix.BusinessLogic.AutoFit.RemProcedure RemProcedure { get; set; }

        public MeasurementMethod MeasurementMethod { get; set; }

        public bool WasAutoFitSessionDone { get; set; }

        public bool IsAidedManualMeasurementInProgress { get; set; }

        public bool IsAidedAutomaticMeasurementInProgress { get; set; }

        public AidedMeasurementOrigin CurrentAidedMeasurementOrigin { get; set; }

        public bool IsLastMeasurementInAutomaticFlow { get; set; }

        public bool IsPinchedTubeWarningOccurred { get; set; }

        /// <summary>
        /// Each Sideable property starts as a new instance. Copy reads Left and Right of each one
        /// directly, so these properties are expected to be non-null when Copy runs.
        /// </summary>
        public Sideable<bool> IsCalibrationAcquired { get; set; } = new Sideable<bool>();

        public Sideable<DateTime?> AcquiredCalibrationDate { get; set; } = new Sideable<DateTime?>();

        public Sideable<bool> IsUnaidedMeasurementDone { get; set; } = new Sideable<bool>();

        public Sideable<bool> IsAidedManualMeasurementDone { get; set; } = new Sideable<bool>();

        public Sideable<bool> IsManualTrimmingDone { get; set; } = new Sideable<bool>();

        /// <summary>
        /// Copy gives the copy a new list holding the same sides in the same order.
        /// </summary>
        public IList<StrictSide> SidesToReprescribeForSpeechmapping { get; set; } = new List<StrictSide>();

        public Sideable<Spectrum> Correction { get; set; } = new Sideable<Spectrum>();

        public Sideable<bool> IsAidedMeasurementDone { get; set; } = new Sideable<bool>();

        public Sideable<bool> TargetShouldBeCalculated { get; set; } = new Sideable<bool>();

        public AutoFitRationale SelectedRationale { get; set; }

        /// <summary>
        /// Starts empty; Copy clones the array and falls back to an empty array if this was set to
        /// null.
        /// </summary>
        public string[] RemRationaleNames { get; set; } = Array.Empty<string>();

        /// <summary>
        /// The setter is private, so outside code changes snapshots only through the dictionary
        /// itself. Copy builds a new dictionary with the same keys, passing each value through its
        /// Copy, and null values stay null.
        /// </summary>
        public Dictionary<SnapshotType, SystemProdRegs> HIConfigurationSnapshots { get; private set; } = new Dictionary<SnapshotType, SystemProdRegs>();

        public Sideable<AutoFitPrintData> AutoFitInitialPrintDataSnapshot { get; set; } = new ();

        public Sideable<AutoFitPrintData> AutoFitPrintDataSnapshot { get; set; } = new ();

        public Sideable<SpeechmappingPrintData> SpeechmappingInitialPrintDataSnapshot { get; set; } = new ();

        public Sideable<SpeechmappingPrintData> SpeechmappingPrintDataSnapshot { get; set; } = new ();

        public Sideable<RealEarData> RealEarDataSnapshot { get; set; } = new();

        public bool IsAffectingMuteState { get; set; }

        /// <summary>
        /// Nested objects go through their own Copy, with null kept as null; arrays are cloned and
        /// collections are rebuilt. Plain flags and settings are assigned after the initializer. A
        /// property this method does not set keeps its default in the copy rather than the
        /// original's value.
        /// </summary>
        public IGenericDataObject Copy()
        {
            // Hard coded copy
            // IMPORTANT: Update this method when adding new properties!
            AutoFitManagerState copy = new AutoFitManagerState()
            {
                RemModuleConfiguration = RemModuleConfiguration == null ? null : new RemModuleConfiguration() 
                { 
                    IsStandalone=RemModuleConfiguration.IsStandalone, 
                    ModuleId=RemModuleConfiguration.ModuleId, 
                    ModuleName=RemModuleConfiguration.ModuleName,
                    MaxSPL=RemModuleConfiguration.MaxSPL 
                },
                IsCalibrationAcquired = new Sideable<bool>
                {
                    Left = this.IsCalibrationAcquired.Left,
                    Right = this.IsCalibrationAcquired.Right,
                },
                AcquiredCalibrationDate = new Sideable<DateTime?> 
                {
                    Left = this.AcquiredCalibrationDate.Left,
                    Right = this.AcquiredCalibrationDate.Right,
                },
                IsUnaidedMeasurementDone = new Sideable<bool>() { Left = this.IsUnaidedMeasurementDone.Left, Right = this.IsUnaidedMeasurementDone.Right },
                IsAidedMeasurementDone = new Sideable<bool>() { Left = this.IsAidedMeasurementDone.Left, Right = this.IsAidedMeasurementDone.Right },
                IsManualTrimmingDone = new Sideable<bool>() { Left = this.IsManualTrimmingDone.Left, Right = this.IsManualTrimmingDone.Right },
                IsAidedManualMeasurementDone = new Sideable<bool>() { Left = this.IsAidedManualMeasurementDone.Left, Right = this.IsAidedManualMeasurementDone.Right },
                TargetShouldBeCalculated = new Sideable<bool>() { Left = this.TargetShouldBeCalculated.Left, Right = this.TargetShouldBeCalculated.Right },
                SelectedRationale = this.SelectedRationale?.Copy(),
                RemRationaleNames = (string[])this.RemRationaleNames?.Clone() ?? Array.Empty<string>(),
                AutoFitInitialPrintDataSnapshot = new Sideable<AutoFitPrintData>() { Left = this.AutoFitInitialPrintDataSnapshot.Left?.Copy(), Right = this.AutoFitInitialPrintDataSnapshot.Right?.Copy() },
                AutoFitPrintDataSnapshot = new Sideable<AutoFitPrintData>() { Left = this.AutoFitPrintDataSnapshot.Left?.Copy(), Right = this.AutoFitPrintDataSnapshot.Right?.Copy() },
                SpeechmappingInitialPrintDataSnapshot = new Sideable<SpeechmappingPrintData>() { Left = this.SpeechmappingInitialPrintDataSnapshot.Left?.Copy(), Right = this.SpeechmappingInitialPrintDataSnapshot.Right?.Copy() },
                SpeechmappingPrintDataSnapshot = new Sideable<SpeechmappingPrintData>() { Left = this.SpeechmappingPrintDataSnapshot.Left?.Copy(), Right = this.SpeechmappingPrintDataSnapshot.Right?.Copy() },
                RealEarDataSnapshot = new Sideable<RealEarData>() { Left = this.RealEarDataSnapshot.Left?.Copy(), Right = this.RealEarDataSnapshot.Right?.Copy() },
                Correction = new Sideable<Spectrum>() { Left = this.Correction.Left?.Copy(), Right = this.Correction.Right?.Copy() },
                SidesToReprescribeForSpeechmapping = this.SidesToReprescribeForSpeechmapping.ToList(),
                HIConfigurationSnapshots = this.HIConfigurationSnapshots.ToDictionary(snapshot => snapshot.Key, snapshot => snapshot.Value?.Copy())
            };

            // These flags and settings are assigned directly, and each assignment stands alone, so
            // their order does not matter.
            copy.IsAidedAutomaticMeasurementInProgress = this.IsAidedAutomaticMeasurementInProgress;
            copy.IsPinchedTubeWarningOccurred = this.IsPinchedTubeWarningOccurred;
            copy.IsAidedManualMeasurementInProgress = this.IsAidedManualMeasurementInProgress;
            copy.CurrentAidedMeasurementOrigin = this.CurrentAidedMeasurementOrigin;
            copy.IsLastMeasurementInAutomaticFlow = this.IsLastMeasurementInAutomaticFlow;
            copy.WasAutoFitSessionDone = this.WasAutoFitSessionDone;
            copy.IsAffectingMuteState = this.IsAffectingMuteState;
            copy.RemProcedure = this.RemProcedure;
            copy.MeasurementMethod = this.MeasurementMethod;

            return copy;
        }
    }
}
