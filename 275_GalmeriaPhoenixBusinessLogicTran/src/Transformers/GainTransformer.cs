/*
 * Copies one side's gain settings from a source program to a target program, resampling
 * band-dependent data from the source instrument's center frequencies onto the target's. Transfer
 * reads both frequency sets, then LegalizeKneePoints checks that the rationales match and rewrites
 * four knee-point vectors. After that, ApplyTransfer rewrites the gain Map rows and keeps the
 * target's top-band column when the target reaches higher frequencies. It also resamples vent
 * compensation when the acoustics match, and writes a matrix marking the largest gain cell to a
 * trimmer. GetGain and GetKneePoints share one lookup path: side registers, then program unit,
 * then the Gain unit.
 */
#region Usings

using System;
using System.Linq;
using Syrora.MpConfig;
// using Tooling.Dsl;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

#endregion

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Exported under both interfaces with IsSingleton set, so one instance serves every importer.
    /// The injected fields are assigned only in the constructor, while Scope stays settable by any
    /// holder.
    /// </summary>
    [Export(new[] { typeof(IGainTransformer), typeof(IExplicitTransformer) }, IsSingleton = true)]
    class GainTransformer : IGainTransformer, IExplicitTransformer
    {
        // The {0} program-slot placeholder is never filled in this class; the raw string goes to
        // the trimmer helper in both places it is used.
        private const string TrimmerPath = "SystemPart=HearingInstrument\\ProgramSlot={0}\\Unit=Gain\\Name=GainLimitedUnconditionally";
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        private readonly IInstrumentInformationProvider instrumentInformationProvider;
        private readonly IRationaleAvailabilityChecker rationaleAvailabilityChecker;
        private readonly IQueryConstantsModel constantsModel;
        // Constant key looked up per instrument configuration, giving the band center frequencies
        // that fix how many bands each session's data has and where they lie.
        private const string ASTHI_FittingCenterFrequencies = "ASTHI.GainMPOInterfaceCenterFrequencies";

        [ImportingConstructor]
        public GainTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper, IInstrumentInformationProvider instrumentInformationProvider,
                                                IRationaleAvailabilityChecker rationaleAvailabilityChecker, IQueryConstantsModel constantsModel)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            this.instrumentInformationProvider = instrumentInformationProvider;
            this.rationaleAvailabilityChecker = rationaleAvailabilityChecker;
            this.constantsModel = constantsModel;
        }

        public TransformerScope Scope { get; set; }

        // Order matters: knee points are legalized before gain. LegalizeKneePoints throws when the
        // two programs use different rationales, so no gain is written in that case. The same side
        // is used for both sessions.
        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // Each session's frequencies come from its own instrument, so source and target may
            // differ in band count; every later interpolation maps source bands onto these target
            // bands.
            double[] sourceFrequencies = constantsModel.GetConstant<double[]>( ASTHI_FittingCenterFrequencies,
                sourceSessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration() );
            double[] targetFrequencies = constantsModel.GetConstant<double[]>( ASTHI_FittingCenterFrequencies,
                targetSessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration() );

            LegalizeKneePoints( sourceSessionData, side, programScope.SourceProgram,
                targetSessionData, side, programScope.TargetProgram, sourceFrequencies, targetFrequencies );

            ApplyTransfer( sourceSessionData, side, programScope.SourceProgram,
                targetSessionData, side, programScope.TargetProgram, sourceFrequencies, targetFrequencies);
        }

        // Only the target session is used to build the reported trimmer paths; the source is only
        // null-checked and the transfer map is not read.
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }
            
            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(Name, hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, TrimmerPath));
        }

        // Returns Transferable for any non-null source; no session content is inspected.
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            return TrimmerTransferPossibility.Transferable;
        }

        public string Name { get { return "Gain"; } }

        private void ApplyTransfer(SessionData sourceSessionData, StrictSide sourceSide, ProgramId sourceProgramId,
                                    SessionData targetSessionData, StrictSide targetSide, ProgramId targetProgramId, double[] sourceFrequencies, double[] targetFrequencies)
        {
            Bandwidth sourceBandwidth = instrumentInformationProvider.GetBandwidth(sourceSessionData, sourceSide);
            Bandwidth targetBandwidth = instrumentInformationProvider.GetBandwidth(targetSessionData, targetSide);

            // Both Map matrices are looked up before any write; if either program or its Gain unit
            // is missing, the method returns without touching the target.
            var targetGain = GetGain(targetSessionData, targetSide, targetProgramId);
            var sourceGain = GetGain(sourceSessionData, sourceSide, sourceProgramId);
            if (targetGain == null || sourceGain == null)
            {
                return;
            }

            // interpolatedGain is the source gain expressed on the target bands, so it can be
            // copied row by row into the target.
            double[][] interpolatedGain = BandDependentInterpolationHelper.ConvertToTargetBands(sourceFrequencies, sourceGain.Value, targetFrequencies);
            // When the target instrument reaches higher frequencies than the source, the last
            // column keeps the target's current gain instead of the interpolated one, e.g. a
            // 6-column map keeps column 5 from the target.
            if (sourceBandwidth.MaxFrequency < targetBandwidth.MaxFrequency)
            {
                int columnWithBandwidth = targetGain.Value.ColumnCount() -1;
                double[] replaceColumn = targetGain.Value.GetColumn(columnWithBandwidth).ToArray();
                interpolatedGain.SetColumn(replaceColumn, columnWithBandwidth);
            }

            // Rows are assigned into the existing array rather than replacing targetGain.Value, so
            // the register keeps its array; the loop runs over the target's row count, so
            // interpolatedGain needs at least that many rows.
            for (var i = 0; i < targetGain.Value.Length; i++)
            {
                targetGain.Value[i] = interpolatedGain[i];
            }

            var sourceInstrumentFamily = sourceSessionData.InstrumentSelection.Value(sourceSide).InstrumentKey;
            var targetInstrumentFamily = targetSessionData.InstrumentSelection.Value(sourceSide).InstrumentKey;
            // Vent compensation is carried over only when the two instruments share acoustics; the
            // linear and non-linear matrices are resampled the same way.
            if (sourceInstrumentFamily.AcousticsEquals(targetInstrumentFamily))
            {
                TransferVentCompensation(sourceSessionData, targetSessionData, sourceSide, "AppliedLinear", sourceFrequencies, targetFrequencies);
                TransferVentCompensation(sourceSessionData, targetSessionData, sourceSide, "AppliedNonLinear", sourceFrequencies, targetFrequencies);                
            }

            // Builds a zero matrix shaped like the new gain (row count by first row length) and
            // puts a single 1 at the largest gain. The strict comparison keeps the first maximum
            // visited, e.g. {{3,7},{7,2}} visited row by row marks (0,1), not (1,0).
            var stig = targetGain.Value;
            var values = DoubleMatrixExtensions.Create(stig.Length, stig.First().Length, 0);
            Cell maxValueCell = default(Cell);
            double maxStig = Double.MinValue;
            stig.ForEach((i, j) =>
            {
                if (stig[i][j] > maxStig)
                {
                    maxStig = stig[i][j];
                    maxValueCell.X = i;
                    maxValueCell.Y = j;
                }
            });

            values[maxValueCell.X][maxValueCell.Y] = 1;

            // The one-hot marker matrix, not the gain itself, is what is written to the trimmer
            // for the target program.
            hearingInstrumentTrimmerHelper.SetValueByMatrixTrimmer(targetSessionData, values, TrimmerPath, targetSide, targetProgramId);
        }

        private void LegalizeKneePoints(SessionData sourceSessionData, StrictSide sourceSide, ProgramId sourceProgramId,
                                    SessionData targetSessionData, StrictSide targetSide, ProgramId targetProgramId, double[] sourceFrequencies, double[] targetFrequencies)
        {
            string sourceRationale = rationaleAvailabilityChecker.GetProgramRationaleName(
                sourceSessionData.InstrumentSelection.Value(sourceSide), sourceProgramId);
            string targetRationale = rationaleAvailabilityChecker.GetProgramRationaleName(
                targetSessionData.InstrumentSelection.Value(targetSide), targetProgramId);
            // A rationale mismatch aborts the whole transfer with an exception before any knee
            // point or gain is changed.
            if (!sourceRationale.Equals(targetRationale))
            {
                throw new CustomExceptions.InconsistentRationaleException(sourceRationale, targetRationale);
            }

            if (GetGain(sourceSessionData, sourceSide, sourceProgramId) == null || GetGain(targetSessionData, targetSide, targetProgramId) == null)
            {
                return;
            }

            // Defaults come from the first existing of two constants for the target instrument.
            // They are fetched only if some level is missing in the source, and each row is one
            // level in kneePointLevels order.
            Lazy<double[][]> defaultKneePoints = new Lazy<double[][]>(() =>
                {
                    var instrumentKey = targetSessionData.InstrumentSelection.Value(targetSide).InstrumentKey;
                    return constantsModel.GetFirstExistingConstant<double[][]>(instrumentKey, "CCP.PR_KPLevels", "FSPlatform.PR_KPLevels");
                });

            // The array position matters: kneePointIndex also selects the matching row of the
            // default table.
            string[] kneePointLevels = { "KP", "KpMedium", "KpLoud", "KpVeryLoud" };
            for (var kneePointIndex = 0; kneePointIndex < kneePointLevels.Length; ++kneePointIndex)
            {
                var kneePointLevel = kneePointLevels[kneePointIndex];
                VectorDoubleProdRegs sourceKneePoints = GetKneePoints(sourceSessionData, kneePointLevel, sourceSide, sourceProgramId);
                VectorDoubleProdRegs targetKneePoints = GetKneePoints(targetSessionData, kneePointLevel, targetSide, targetProgramId);

                // Both vectors present: the source is interpolated onto the target bands. Only the
                // target present: it takes that level's default row. Target absent: nothing is
                // written.
                if (sourceKneePoints != null && targetKneePoints != null)
                {
                    var interpolatedKneePoint = BandDependentInterpolationHelper.ConvertToTargetBands(sourceFrequencies, sourceKneePoints.Value, targetFrequencies);
                    targetKneePoints.Value = interpolatedKneePoint;
                }
                else if (sourceKneePoints == null && targetKneePoints != null)
                {
                    targetKneePoints.Value = defaultKneePoints.Value[kneePointIndex];
                }
            }
        }

        // Returns the Map matrix found through the side registers, the program unit with this
        // ProgramId and its nested unit named Gain, or null at the first missing step, which
        // callers treat as skip.
        private MatrixDoubleProdRegs GetGain(SessionData sessionData, StrictSide side, ProgramId programId)
        {
            var hipc = sessionData.HISystemConfiguration.HIProdRegs.Value(side);
            var prog = hipc.ProgramUnits.FirstOrDefault(u => u.ProgramId == programId);
            if (prog == null)
            {
                return null;
            }

            var gain = prog.ProgramUnits.FirstOrDefault(p => p.Name == "Gain");
            if (gain == null)
            {
                return null;
            }
            
            return gain.MatrixDouble.FirstOrDefault(p => p.Name == "Map");
        }

        // Follows the same path as GetGain but ends at the vector named after the knee-point
        // level, such as KpLoud.
        private VectorDoubleProdRegs GetKneePoints(SessionData sessionData, string kneePointLevel, StrictSide side, ProgramId programId)
        {
            var hipc = sessionData.HISystemConfiguration.HIProdRegs.Value(side);
            var prog = hipc.ProgramUnits.FirstOrDefault(u => u.ProgramId == programId);
            if (prog == null)
            {
                return null;
            }

            var gain = prog.ProgramUnits.FirstOrDefault(p => p.Name == "Gain");
            if (gain == null)
            {
                return null;
            }

            return gain.VectorDouble.FirstOrDefault(p => p.Name == kneePointLevel);
        }

        // Resamples one vent-compensation matrix, chosen by ventCompensationPath, from source to
        // target bands and replaces the target register's value; one side is used for both
        // sessions.
        private void TransferVentCompensation(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side,
            string ventCompensationPath, double[] sourceFrequencies, double[] targetFrequencies)
        {
            // For linear and non-linear vent compensation, no trimmer path is needed. 
            MatrixDoubleProdRegs sourceLinearVentCompensation = GetVentCompensation(sourceSessionData, side, ventCompensationPath);
            MatrixDoubleProdRegs targetLinearVentCompensation = GetVentCompensation(targetSessionData, side, ventCompensationPath);

            targetLinearVentCompensation.Value = BandDependentInterpolationHelper.ConvertToTargetBands(
                sourceFrequencies, sourceLinearVentCompensation.Value, targetFrequencies);
        }

        // Searches the side's general units, not the program units, for the VentCompensation unit
        // and returns its matrix with the given name, or null if none matches.
        private MatrixDoubleProdRegs GetVentCompensation(SessionData sessionData, StrictSide side, string ventCompensationType)
        {
            var hipc = sessionData.HISystemConfiguration.HIProdRegs.Value(side);
            var ventCompensationUnit = hipc.GeneralUnits.FirstOrDefault(u => u.Name == "VentCompensation");
            var ventCompensation = ventCompensationUnit.MatrixDouble.FirstOrDefault(ventCompensation => ventCompensation.Name == ventCompensationType);
            return ventCompensation;
        }
    }
}
