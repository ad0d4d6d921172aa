/*
 * Builds the argument objects that the gain legalizer consumes. It reads production registers,
 * plus either the trimmer definition or the per-side instrument selection data. The
 * CreateLimitsArguments overloads fill GetGainLimitsArguments, CreateFeedbackLimitArguments fills
 * GetFeedbackLimitArguments, and the CreateLegalizationArguments overloads fill
 * GetLegalizedGainArguments; GainLegalizer then hands these to its limits factory and legalizer
 * engine. Overloads taking TrimmerArgumentsBase read registers with no side or program, while the
 * others read them for a given side and take the instrument key and program setup from that side's
 * InstrumentSelectionData. Every limits builder derives the measured flag through
 * ParseIsFeedbackLimitMeasured.
 */
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    internal static class GainLegalizationArgumentsFactory
    {
        /// <summary>
        /// Unit name under which the On, Mode, FeedbackLimit and Configuration anti-feedback
        /// registers are looked up.
        /// </summary>
        private const string AntiFeedbackUnitNameString = "AntiFeedback";
        /// <summary>
        /// Register name for the RECDD vector; GainLegalizer pairs its values with center
        /// frequencies before the limits are computed.
        /// </summary>
        private const string RECDDProdRegName = "RECDD";

        /// <summary>
        /// Reads every register from AccessibleProdRegs by name and unit only, with no side or
        /// program, and takes HiKey and Program from TrimmerDefinition; useFeedbackLimitAsMaxLimit
        /// is passed through unchanged.
        /// </summary>
        public static GetGainLimitsArguments CreateLimitsArguments(
            TrimmerArgumentsBase arguments,
            bool useFeedbackLimitAsMaxLimit = false)
        {
            // The On value is dereferenced directly, so this code expects the register to be
            // found; Mode is kept as a register object and its value is read later with a
            // null-conditional.
            string antiFeedbackOn =
                ProdRegsUtil.GetProdReg<StringProdRegs>(arguments.AccessibleProdRegs, "On", AntiFeedbackUnitNameString).Value;
            StringProdRegs antiFeedbackMode = ProdRegsUtil.GetProdReg<StringProdRegs>(arguments.AccessibleProdRegs, "Mode", AntiFeedbackUnitNameString);

            // FeedbackLimit and Configuration are optional here: when either lookup yields null,
            // the ?. in the initializer leaves PrescribedFeedbackLimit or
            // AntiFeedbackConfiguration null.
            VectorDoubleProdRegs prescribedFeedbackLimit = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "FeedbackLimit", AntiFeedbackUnitNameString, null, null, true);

            StringProdRegs antiFeedbackConfiguration = ProdRegsUtil.GetProdRegIfPossible<StringProdRegs>(
                arguments.AccessibleProdRegs, "Configuration", AntiFeedbackUnitNameString, null, null, true);

            // GainLimitFor0dBLoopgain, RECDD and LimitHasBeenMeasured are looked up by name alone,
            // without a unit.
            VectorDoubleProdRegs feedbackLimitFor0DbLoopGain =
                ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(arguments.AccessibleProdRegs, "GainLimitFor0dBLoopgain");

            VectorDoubleProdRegs recdd = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(arguments.AccessibleProdRegs, RECDDProdRegName);

            StringProdRegs isFeedbackLimitMeasuredProdReg =
                ProdRegsUtil.GetProdReg<StringProdRegs>(arguments.AccessibleProdRegs, "LimitHasBeenMeasured");

            // CenterFrequencies and KneePointConstant stay null when MatrixConfig is null;
            // GainLegalizer then falls back to configured constants for the frequencies and, when
            // no per-level Kp registers exist, for the knee points.
            return new GetGainLimitsArguments
                   {
                       HiKey = arguments.TrimmerDefinition.HiKey,
                       AntiFeedbackOn = antiFeedbackOn,
                       AntiFeedbackMode = antiFeedbackMode?.Value,
                       AntiFeedbackConfiguration = antiFeedbackConfiguration?.Value,
                       Program = arguments.TrimmerDefinition.ProgramSetup,
                       UseFeedbackLimitAsMaxLimit = useFeedbackLimitAsMaxLimit,
                       FeedbackLimitFor0DbLoopGain = feedbackLimitFor0DbLoopGain.Value,
                       IsFeedbackLimitMeasured = ParseIsFeedbackLimitMeasured(isFeedbackLimitMeasuredProdReg),
                       Recdd = recdd.Value,
                       PrescribedFeedbackLimit = prescribedFeedbackLimit?.Value,
                       CenterFrequencies = arguments.TrimmerDefinition?.MatrixConfig?.ModelFrequencies,
                       KneePointConstant = arguments.TrimmerDefinition?.MatrixConfig?.Kneepoints
                   };
        }

        /// <summary>
        /// Builds the smaller input for GainLegalizer.CalculateFeedbackLimit: the same
        /// anti-feedback, RECDD and measured-flag inputs as CreateLimitsArguments, but with no
        /// prescribed feedback limit and no max-limit flag. Registers are read through the
        /// arguments object's own GetProdReg and TryGetProdReg, with no side or program.
        /// </summary>
        public static GetFeedbackLimitArguments CreateFeedbackLimitArguments(TrimmerTransformationArguments arguments)
        {
            string antiFeedbackOn =
                arguments.GetProdReg<StringProdRegs>("On", AntiFeedbackUnitNameString).Value;
            StringProdRegs antiFeedbackMode = arguments.GetProdReg<StringProdRegs>("Mode", AntiFeedbackUnitNameString);

            // The returned bool is discarded and only the out value is used; it is read with ?.
            // below, so AntiFeedbackConfiguration is null whenever the out value is null.
            arguments.TryGetProdReg<StringProdRegs>(out StringProdRegs antiFeedbackConfiguration, "Configuration", AntiFeedbackUnitNameString);

            VectorDoubleProdRegs feedbackLimitFor0DbLoopGain =
                arguments.GetProdReg<VectorDoubleProdRegs>("GainLimitFor0dBLoopgain");

            StringProdRegs isFeedbackLimitMeasuredProdReg = arguments.GetProdReg<StringProdRegs>("LimitHasBeenMeasured");

            VectorDoubleProdRegs recdd = arguments.GetProdReg<VectorDoubleProdRegs>(RECDDProdRegName);

            return new GetFeedbackLimitArguments
                   {
                       HiKey = arguments.TrimmerDefinition.HiKey,
                       AntiFeedbackOn = antiFeedbackOn,
                       AntiFeedbackMode = antiFeedbackMode?.Value,
                       AntiFeedbackConfiguration = antiFeedbackConfiguration?.Value,
                       Program = arguments.TrimmerDefinition.ProgramSetup,
                       Recdd = recdd.Value,
                       FeedbackLimitFor0DbLoopGain = feedbackLimitFor0DbLoopGain.Value,
                       IsFeedbackLimitMeasured = ParseIsFeedbackLimitMeasured(isFeedbackLimitMeasuredProdReg),
                       CenterFrequencies = arguments.TrimmerDefinition?.MatrixConfig?.ModelFrequencies,
                       KneePointConstant = arguments.TrimmerDefinition?.MatrixConfig?.Kneepoints
                   };
        }

        /// <summary>
        /// Transformation overload. On, Mode, FeedbackLimit and Configuration are read for the
        /// given side and program, while GainLimitFor0dBLoopgain, LimitHasBeenMeasured and RECDD
        /// are read for the side only. HiKey and Program come from the side's
        /// InstrumentSelectionData rather than from TrimmerDefinition.
        /// </summary>
        public static GetGainLimitsArguments CreateLimitsArguments(
            TrimmerTransformationArguments arguments,
            StrictSide side,
            BusinessLogic.ProgramId program,
            bool useFeedbackLimitAsMaxLimit = false)
        {
            string antiFeedbackOn = arguments.GetProdReg<StringProdRegs>("On", AntiFeedbackUnitNameString, side, program).Value;
            StringProdRegs antiFeedbackMode = arguments.GetProdReg<StringProdRegs>("Mode", AntiFeedbackUnitNameString, side, program);

            // The prescribed limit is optional: the success flag is discarded, and a null out
            // value leaves PrescribedFeedbackLimit null.
            arguments.TryGetProdReg<VectorDoubleProdRegs>(
                out VectorDoubleProdRegs prescribedFeedbackLimit, "FeedbackLimit", AntiFeedbackUnitNameString, side, program);

            // Configuration is read for the given side and program, like the other anti-feedback
            // registers in this method.
            arguments.TryGetProdReg<StringProdRegs>(out StringProdRegs antiFeedbackConfiguration, "Configuration", AntiFeedbackUnitNameString, side, program);

            // The named side argument skips the unit and program parameters, so these three
            // registers are looked up without a program.
            VectorDoubleProdRegs feedbackLimitFor0DbLoopGain =
                arguments.GetProdReg<VectorDoubleProdRegs>("GainLimitFor0dBLoopgain", side: side);

            StringProdRegs isFeedbackLimitMeasuredProdReg = arguments.GetProdReg<StringProdRegs>("LimitHasBeenMeasured", side: side);

            VectorDoubleProdRegs recdd = arguments.GetProdReg<VectorDoubleProdRegs>(RECDDProdRegName, side: side);

            // Programs is indexed by the same ProgramId used for the register lookups above, so
            // Program belongs to the same program as those anti-feedback registers.
            InstrumentSelectionData instrumentSelectionData = arguments.InstrumentSelectionData.Value(side);
            return new GetGainLimitsArguments
                   {
                       HiKey = instrumentSelectionData.InstrumentKey,
                       AntiFeedbackOn = antiFeedbackOn,
                       AntiFeedbackMode = antiFeedbackMode?.Value,
                       AntiFeedbackConfiguration = antiFeedbackConfiguration?.Value,
                       Program = instrumentSelectionData.Programs[program],
                       UseFeedbackLimitAsMaxLimit = useFeedbackLimitAsMaxLimit,
                       FeedbackLimitFor0DbLoopGain = feedbackLimitFor0DbLoopGain.Value,
                       IsFeedbackLimitMeasured = ParseIsFeedbackLimitMeasured(isFeedbackLimitMeasuredProdReg),
                       Recdd = recdd.Value,
                       PrescribedFeedbackLimit = prescribedFeedbackLimit?.Value,
                       CenterFrequencies = arguments.TrimmerDefinition?.MatrixConfig?.ModelFrequencies,
                       KneePointConstant = arguments.TrimmerDefinition?.MatrixConfig?.Kneepoints
                   };
        }

        /// <summary>
        /// Reads the gain target and vent compensation registers with no side or program. KP, Map,
        /// AppliedLinear and AppliedNonLinear are dereferenced or passed on as required. KpMedium,
        /// KpLoud and KpVeryLoud under unit Gain are optional; GainLegalizer uses those three only
        /// when KpMedium is present and otherwise takes the levels from knee points.
        /// </summary>
        public static GetLegalizedGainArguments CreateLegalizationArguments(TrimmerArgumentsBase arguments, LegalizerGainLimits gainLimits, double[][] priority = null)
        {
            VectorDoubleProdRegs kpProdReg = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(arguments.AccessibleProdRegs, "KP");
            VectorDoubleProdRegs kpMedium = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "KpMedium", "Gain");
            VectorDoubleProdRegs kpLoud = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "KpLoud", "Gain");
            VectorDoubleProdRegs kpVeryLoud = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "KpVeryLoud", "Gain");
            MatrixDoubleProdRegs map = ProdRegsUtil.GetProdReg<MatrixDoubleProdRegs>(arguments.AccessibleProdRegs, "Map");
            MatrixDoubleProdRegs linearVentCompensation = ProdRegsUtil.GetProdReg<MatrixDoubleProdRegs>(arguments.AccessibleProdRegs, "AppliedLinear");
            MatrixDoubleProdRegs nonLinearVentCompensation =
                ProdRegsUtil.GetProdReg<MatrixDoubleProdRegs>(arguments.AccessibleProdRegs, "AppliedNonLinear");

            // The default priority mirrors the shape of Map row by row: for example, a Map with
            // rows of 8, 8 and 6 values gives priority rows of 8, 8 and 6 ones.
            return new GetLegalizedGainArguments
                   {
                       GainLimits = gainLimits,
                       HiKey = arguments.TrimmerDefinition.HiKey,
                       KpProdReg = kpProdReg,
                       KpMedium = kpMedium,
                       KpLoud = kpLoud,
                       KpVeryLoud = kpVeryLoud,
                       // Without a priority every level and frequency gets the same priority (1).
                       Priority = priority ?? map.Value.Select(row => row.Select(_ => 1d).ToArray()).ToArray(),
                       Map = map.Value.Copy(),
                       LinearVentCompensation = linearVentCompensation,
                       NonLinearVentCompensation = nonLinearVentCompensation,
                       CenterFrequencies = arguments.TrimmerDefinition?.MatrixConfig?.ModelFrequencies,
                       KneePointConstant = arguments.TrimmerDefinition?.MatrixConfig?.Kneepoints
                   };
        }

        /// <summary>
        /// Validation overload. The ProgramSlot becomes a ProgramId, and that id selects both the
        /// program setup and the per-program anti-feedback registers. Unlike the other overloads,
        /// it names units for the side-only registers: FeedbackLimit for GainLimitFor0dBLoopgain
        /// and LimitHasBeenMeasured, and RealEarCompensation for RECDD.
        /// </summary>
        public static GetGainLimitsArguments CreateLimitsArguments(TrimmerValidateArguments arguments, StrictSide side, 
                                                                   ProgramSlot programSlot, bool useFeedbackLimitAsMaxLimit = false)
        {
            InstrumentSelectionData instrumentSelectionData = arguments.InstrumentSelectionData.Value(side);
            var hiKey = instrumentSelectionData.InstrumentKey;
            // The conversion has to come first because both Programs and the per-program register
            // lookups below are keyed by ProgramId, not by slot.
            BusinessLogic.ProgramId bleProgramId = ProdRegsUtil.ProgramSlotToProgramId(programSlot);
            ProgramSetup program = instrumentSelectionData.Programs[bleProgramId];

            string antiFeedbackOn = ProdRegsUtil.GetProdReg<StringProdRegs>(
                arguments.AccessibleProdRegs, "On", AntiFeedbackUnitNameString, side, bleProgramId).Value;

            StringProdRegs antiFeedbackMode = ProdRegsUtil.GetProdReg<StringProdRegs>(
                arguments.AccessibleProdRegs, "Mode", AntiFeedbackUnitNameString, side, bleProgramId);

            StringProdRegs antiFeedbackConfiguration = ProdRegsUtil.GetProdRegIfPossible<StringProdRegs>(
                arguments.AccessibleProdRegs, "Configuration", AntiFeedbackUnitNameString, side, bleProgramId, true);

            VectorDoubleProdRegs prescribedFeedbackLimit = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "FeedbackLimit", AntiFeedbackUnitNameString, side, bleProgramId, true);

            VectorDoubleProdRegs feedbackLimitFor0DbLoopGain = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "GainLimitFor0dBLoopgain", "FeedbackLimit", side);

            VectorDoubleProdRegs recdd = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(arguments.AccessibleProdRegs, RECDDProdRegName,
                                                                                       "RealEarCompensation", side);

            StringProdRegs isFeedbackLimitMeasuredProdReg = ProdRegsUtil.GetProdReg<StringProdRegs>(
                arguments.AccessibleProdRegs, "LimitHasBeenMeasured", "FeedbackLimit", side);

            // TrimmerDefinition is dereferenced here without ?., so only MatrixConfig may be null
            // for the frequencies and knee points to fall back to null.
            return new GetGainLimitsArguments
                   {
                       FeedbackLimitFor0DbLoopGain = feedbackLimitFor0DbLoopGain.Value,
                       IsFeedbackLimitMeasured = ParseIsFeedbackLimitMeasured(isFeedbackLimitMeasuredProdReg),
                       HiKey = hiKey,
                       AntiFeedbackOn = antiFeedbackOn,
                       AntiFeedbackMode = antiFeedbackMode?.Value,
                       AntiFeedbackConfiguration = antiFeedbackConfiguration?.Value,
                       Program = program,
                       UseFeedbackLimitAsMaxLimit = useFeedbackLimitAsMaxLimit,
                       Recdd = recdd.Value,
                       PrescribedFeedbackLimit = prescribedFeedbackLimit?.Value,
                       CenterFrequencies = arguments.TrimmerDefinition.MatrixConfig?.ModelFrequencies,
                       KneePointConstant = arguments.TrimmerDefinition.MatrixConfig?.Kneepoints
                   };
        }

        /// <summary>
        /// Validation overload for legalization. The caller supplies map and priority directly, so
        /// no default priority is built, and a null priority passes through as null. KP and both
        /// vent compensation matrices are read per side and program, and the three level Kp
        /// registers are optional.
        /// </summary>
        public static GetLegalizedGainArguments CreateLegalizationArguments(TrimmerValidateArguments arguments, StrictSide side, ProgramSlot programSlot, 
                                                                            LegalizerGainLimits gainLimits, double[][] priority, double[][] map)
        {
            var hiKey = arguments.InstrumentSelectionData.Value(side).InstrumentKey;
            // The slot is converted to a ProgramId so that the Gain and VentCompensation registers
            // of the selected program are read.
            ProgramId bleProgramId = ProdRegsUtil.ProgramSlotToProgramId(programSlot);
            VectorDoubleProdRegs kpProdReg = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(arguments.AccessibleProdRegs, "KP",
                                                                                           "Gain", side, bleProgramId);
            VectorDoubleProdRegs kpMedium = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "KpMedium", "Gain", side, bleProgramId);
            VectorDoubleProdRegs kpLoud = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "KpLoud", "Gain", side, bleProgramId);
            VectorDoubleProdRegs kpVeryLoud = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(
                arguments.AccessibleProdRegs, "KpVeryLoud", "Gain", side, bleProgramId);

            MatrixDoubleProdRegs linearVentCompensation = ProdRegsUtil.GetProdReg<MatrixDoubleProdRegs>(
                arguments.AccessibleProdRegs, "AppliedLinear", "VentCompensation", side, bleProgramId);
            MatrixDoubleProdRegs nonLinearVentCompensation = ProdRegsUtil.GetProdReg<MatrixDoubleProdRegs>(
                arguments.AccessibleProdRegs, "AppliedNonLinear", "VentCompensation", side, bleProgramId);

            return new GetLegalizedGainArguments
            {
                GainLimits = gainLimits,
                HiKey = hiKey,
                KpProdReg = kpProdReg,
                KpMedium = kpMedium,
                KpLoud = kpLoud,
                KpVeryLoud = kpVeryLoud,
                Map = map.Copy(),
                Priority = priority,
                LinearVentCompensation = linearVentCompensation,
                NonLinearVentCompensation = nonLinearVentCompensation,
                CenterFrequencies = arguments.TrimmerDefinition.MatrixConfig?.ModelFrequencies,
                KneePointConstant = arguments.TrimmerDefinition.MatrixConfig?.Kneepoints
            };
        }

        /// <summary>
        /// Returns false when the register or its value is null. Otherwise bool.Parse accepts only
        /// True or False, ignoring case and surrounding whitespace, so "true" gives true while "1"
        /// or "yes" throws FormatException.
        /// </summary>
        private static bool ParseIsFeedbackLimitMeasured(StringProdRegs prodRegValue)
        {
            return prodRegValue?.Value != null && bool.Parse(prodRegValue.Value);
        }
    }
}
