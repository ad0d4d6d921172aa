/*
 * Copies the FilterSettingsStore matrix trimmer from a source program to a target program on one
 * side. The matrix is reshaped when the source and target instruments have a different number of
 * crossover frequencies. Transfer reads the source matrix, looks up the crossover-frequency
 * constant for each session's hearing device configuration on that side, and then either passes
 * the matrix through or converts it with BandDependentInterpolationHelper before writing it to the
 * target. GetTransferPossibility and GetTransferResult only ask the trimmer helper about the same
 * query, and the reported paths come from the target session. TransformerProvider finds this
 * transformer among the IExplicitTransformer exports by its Name.
 */
using System.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Interpolates Tinnitus Shaping Level matrix while transfering to a new instrument type if band configuration changes.
    /// </summary>
    [Export(new[] { typeof(IExplicitTransformer) }, IsSingleton = true)]
    class TinnitusShapingLevelTransformer : IExplicitTransformer
    {
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;

        private readonly IQueryConstantsModel constantsModel;
        private const string CrossoverFrequenciesConstantName = "ASTHI.GainMPOInterfaceCrossoverFrequencies";

        // The query keeps a {0} program slot placeholder and a Side=* wildcard. It is passed
        // unformatted to every helper call.
        private const string TinnitusShapingLevelTrimmerQuery =
            @"SystemPart=HearingInstrument\Side=*\ProgramSlot={0}\Unit=Technical\Name=FilterSettingsStore";

        /// <inheritdoc/>
        public TransformerScope Scope { get; set; }

        /// <inheritdoc/>
        /// <remarks>The name of the transformer is equal to the name given in .TransferSettings.xml configuration file</remarks>
        public string Name { get { return "TinnitusShapingLevel"; } }

        /// <summary>
        /// Main constructor for the transfrormer.
        /// </summary>
        /// <param name="hearingInstrumentTrimmerHelper">the hearing instrument trimmer helper</param>
        /// <param name="constantsModel">The constants model to retrieve constants from the MPConfig</param>
        [ImportingConstructor]
        public TinnitusShapingLevelTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper, IQueryConstantsModel constantsModel)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            this.constantsModel = constantsModel;
        }

        /// <inheritdoc/>
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            return hearingInstrumentTrimmerHelper.GetTrimmerTransferPossibility(sourceSessionData, new[]
            {
                TinnitusShapingLevelTrimmerQuery
            });
        }

        /// <inheritdoc/>
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(Name,
                hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, TinnitusShapingLevelTrimmerQuery));
        }

        /// <inheritdoc/>
        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            // programScope is dereferenced here and below without a check, so callers must supply
            // it despite the null default.
            var sourceMatrix = hearingInstrumentTrimmerHelper.GetMatrixTrimmerValue(sourceSessionData, TinnitusShapingLevelTrimmerQuery,
                programScope.SourceProgram, side);
            // If the source has no matrix for this program and side, nothing is written to the
            // target.
            if (sourceMatrix == null)
            {
                return;
            }

            // The constant is resolved per instrument configuration, so the source and target can
            // return arrays of different lengths.
            double[] sourceBandCF = constantsModel.GetConstant<double[]>(CrossoverFrequenciesConstantName, 
                sourceSessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration());


            double[] targetBandCF = constantsModel.GetConstant<double[]>(CrossoverFrequenciesConstantName,
                targetSessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration());


            // Only the band counts are compared. With 16 source and 16 target frequencies the
            // matrix is copied unchanged even if the frequencies differ. With 12 and 16 it is
            // converted to the target bands.
            double[][] targetMatrix = sourceBandCF.Length != targetBandCF.Length ? BandDependentInterpolationHelper.ConvertPowerToTargetBands(sourceBandCF, sourceMatrix, targetBandCF) : sourceMatrix;

            // The result is written to the target program on the same side it was read from.
            hearingInstrumentTrimmerHelper.SetValueByMatrixTrimmer(targetSessionData, targetMatrix,
                TinnitusShapingLevelTrimmerQuery, side, programScope.TargetProgram);
        }
    }
}
