/*
 * Copies the Mpo vector of a source program's Gain unit onto the target program, resampling it
 * from the source instrument's centre-frequency table to the target's. It then marks the band with
 * the highest resulting value in a one-row trimmer matrix and writes that matrix to the
 * MPOLegalization trimmer. Transfer reads both vectors first and overwrites the target in place,
 * keeping the target's own top band when the source bandwidth ends lower. It copies the Full
 * vent-compensation matrix only when the two instrument keys are acoustically equal.
 * GetTransferPossibility and GetTransferResult never read the vectors, and the result lists the
 * target's full paths for the same trimmer.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using System;
    using System.Linq;
    // using BusinessLogicCore;
    // using global::Phoenix.CoreContracts.Extensions;
    using Interfaces;
    // using ProgramEngineInterface;

    using Syrora.MpConfig;

    using Composition;

    [Export(typeof(IMPOTransformer), typeof(IExplicitTransformer), IsSingleton = true)]
    public class MPOTransformer : IMPOTransformer
    {
        /// <summary>
        /// Trimmer path written by Transfer and reported by GetTransferResult. The {0} in
        /// ProgramSlot={0} is not filled in this class, and the string is passed to the trimmer
        /// helper as it stands.
        /// </summary>
        private const string TrimmerPath = "SystemPart=HearingInstrument\\ProgramSlot={0}\\Unit=Technical\\Name=MPOLegalization";
        /// <summary>
        /// Constant key looked up per instrument configuration to get the centre frequencies that
        /// the Mpo values belong to. Source and target tables are fetched separately and may differ
        /// in values and length.
        /// </summary>
        private const string ASTHI_FittingCenterFrequencies = "ASTHI.GainMPOInterfaceCenterFrequencies";

        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        private readonly IInstrumentInformationProvider instrumentInformationProvider;
        private readonly IQueryConstantsModel constantsModel;

        public TransformerScope Scope { get; set; }

        public string Name => "MPO";

        [ImportingConstructor]
        public MPOTransformer(
            IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper,
            IInstrumentInformationProvider instrumentInformationProvider,
            IQueryConstantsModel constantsModel)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            this.instrumentInformationProvider = instrumentInformationProvider;
            this.constantsModel = constantsModel;
        }

        public void Transfer(
            SessionData sourceSessionData,
            SessionData targetSessionData,
            StrictSide side,
            ProgramTransferInfo programScope)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData is null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // The two bandwidths are compared only through MaxFrequency, to decide whether the
            // target's top band is kept.
            var fromBandwidth = this.instrumentInformationProvider.GetBandwidth(sourceSessionData, side);
            var toBandwidth = this.instrumentInformationProvider.GetBandwidth(targetSessionData, side);

            var targetMaxFrequencyCenter = 0D;

            // The target values are read before they are overwritten, so the top band can be
            // restored afterwards. GetMPO returns null when the program, its Gain unit or its Mpo
            // vector is absent, and then nothing is transferred.
            var targetMPO = this.GetMPO(targetSessionData, side, programScope.TargetProgram);
            var sourceMPO = this.GetMPO(sourceSessionData, side, programScope.SourceProgram);
            if (targetMPO == null || sourceMPO == null)
            {
                return;
            }

            var lastIndex = targetMPO.Value.Length - 1;

            // When the source MaxFrequency is below the target's (for example 6000 against 8000),
            // the target's current last value is saved here. It is written back after
            // interpolation, so the target's highest band is not taken from the source.
            if (fromBandwidth.MaxFrequency < toBandwidth.MaxFrequency)
            {
                targetMaxFrequencyCenter = targetMPO.Value[lastIndex];
            }

            var sourceMPOFreqs = this.constantsModel
                .GetConstant<double[]>(ASTHI_FittingCenterFrequencies, sourceSessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration());
            var targetMPOFreqs = this.constantsModel
                .GetConstant<double[]>(ASTHI_FittingCenterFrequencies, targetSessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration());

            // The source values are paired with the source frequencies and resampled at each
            // target frequency, so the new vector follows the target frequency table rather than
            // the source vector's length.
            var interpolatedValues = new Spectrum { Frequencies = sourceMPOFreqs, Values = sourceMPO.Value }
                .GetValues(targetMPOFreqs);

            // Replaces the Mpo values of the target vector fetched above.
            targetMPO.Value = interpolatedValues.ToArray();

            // Same condition as before, so the saved top-band value is written back only when it
            // was saved.
            if (fromBandwidth.MaxFrequency < toBandwidth.MaxFrequency)
            {
                targetMPO.Value[lastIndex] = targetMaxFrequencyCenter;
            }


            var sourceInstrumentKey = sourceSessionData.InstrumentSelection.Value(side).InstrumentKey;
            var targetInstrumentKey = targetSessionData.InstrumentSelection.Value(side).InstrumentKey;

            // Vent compensation is carried over only between acoustically equal instruments, using
            // the same two frequency tables for its band conversion.
            if (sourceInstrumentKey.AcousticsEquals(targetInstrumentKey))
            {
                this.TransferVentCompensation(sourceSessionData, targetSessionData, side, "Full", sourceMPOFreqs, targetMPOFreqs);
            }

            // Finds the band with the largest MPO after the transfer. The strict > keeps the first
            // row on ties: values 90, 95, 95, 80 mark row 1.
            var targetMPORowCount = targetMPO.Value.Length;
            var trimmerMatrix = DoubleMatrixExtensions.Create(1, targetMPORowCount);
            Cell maxValueCellPosition = default;
            var maxValue = double.MinValue;
            for (var row = 0; row < targetMPORowCount; row++)
            {
                if (targetMPO.Value[row] > maxValue)
                {
                    maxValue = targetMPO.Value[row];
                    maxValueCellPosition.X = 0;
                    maxValueCellPosition.Y = row;
                }
            }

            // Only the cell of the largest band is set to 1; the other cells keep whatever Create
            // produced. The matrix is then written to the target program's MPOLegalization
            // trimmer.
            trimmerMatrix[maxValueCellPosition.X][maxValueCellPosition.Y] = 1;
            this.hearingInstrumentTrimmerHelper.SetValueByMatrixTrimmer(targetSessionData, trimmerMatrix, TrimmerPath, side, programScope.TargetProgram);
        }

        /// <summary>
        /// Reports the full MPOLegalization trimmer paths of the target session, whether or not
        /// Transfer changed anything.
        /// </summary>
        public SingleFeatureTransferResult GetTransferResult(
            SessionData sourceSessionData,
            SessionData targetSessionData,
            ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(
                this.Name,
                this.hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, TrimmerPath));
        }

        /// <summary>
        /// Returns Possible for any non-null source without inspecting the session.
        /// </summary>
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            return TrimmerTransferPossibility.Possible;
        }

        /// <summary>
        /// Walks the side's ProdRegs in three steps: the program unit group with the matching
        /// ProgramId, then its unit named Gain, then its vector named Mpo. Each step takes the
        /// first match.
        /// </summary>
        private VectorDoubleProdRegs? GetMPO(SessionData sessionData, StrictSide side, ProgramId programId)
        {
            var prodRegsProgramSetup = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits
                .FirstOrDefault(u => u.ProgramId == programId);

            if (prodRegsProgramSetup is null)
            {
                return null;
            }

            var programUnit = prodRegsProgramSetup.ProgramUnits.FirstOrDefault(p => p.Name == "Gain");
            if (programUnit is null)
            {
                return null;
            }

            return programUnit.VectorDouble.FirstOrDefault(p => p.Name == "Mpo");
        }

        /// <summary>
        /// Resamples the named vent-compensation matrix from the source frequency table onto the
        /// target's and stores it in the target session.
        /// </summary>
        private void TransferVentCompensation(
            SessionData sourceSessionData,
            SessionData targetSessionData,
            StrictSide side,
            string ventCompensationPath,
            double[] sourceFrequencies,
            double[] targetFrequencies)
        {
            var sourceVentCompensation = this.GetVentCompensation(sourceSessionData, side, ventCompensationPath);
            var targetVentCompensation = this.GetVentCompensation(targetSessionData, side, ventCompensationPath);

            targetVentCompensation.Value = BandDependentInterpolationHelper.ConvertToTargetBands(sourceFrequencies, sourceVentCompensation.Value, targetFrequencies);
        }


        /// <summary>
        /// Looks up the first general unit named VentCompensation and, within it, the first matrix
        /// with the given name. The ?. yields null when the unit is absent.
        /// </summary>
        private MatrixDoubleProdRegs? GetVentCompensation(SessionData sessionData, StrictSide side, string ventCompensationType)
        {
            return sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .FirstOrDefault(u => u.Name == "VentCompensation")?
                .MatrixDouble.FirstOrDefault(ventCompensation => ventCompensation.Name == ventCompensationType);
        }
    }
}
