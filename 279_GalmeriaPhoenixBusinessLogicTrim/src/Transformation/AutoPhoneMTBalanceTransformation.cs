/*
 * Shows and changes a trimmer only while the auto-phone registers for one program combine to the
 * value "MT". The program comes from the read-only AutophoneSlot1 register. Execute and GetTrimmer
 * both first narrow the accessible registers to that program, then check availability. Only after
 * that do they hand the narrowed arguments to an inner single-string register transformation. When
 * the trimmer is unavailable, Execute reports no change and GetTrimmer returns an empty read-only
 * trimmer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AutoPhoneMTBalanceTransformation : ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// The value combined by AutoPhoneHelper must be one of these for the trimmer to be
        /// available.
        /// </summary>
        private static readonly string[] AllowedTrimmerValues = { "MT" };

        /// <summary>
        /// Does the actual register reading and writing; it is created with no logging, one per
        /// instance of this singleton.
        /// </summary>
        private readonly ITrimmerTransformation transformation = new SingleStringProdRegsTransformation(null);

        [ImportingConstructor]
        public AutoPhoneMTBalanceTransformation([Instance(IsOptional = true)] ILogging<AutoPhoneMTBalanceTransformation>? logging = null)
        {
            this.Logging = logging;
        }

        public string Name => "AutoPhoneMTBalanceTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public ILogging Logging { get; }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var programId = GetProgramId(arguments);
            var arg = new TrimmerChangeArguments(arguments, FilterByProgram(arguments, programId));
            // && short-circuits, so the inner transformation writes nothing when the trimmer is
            // unavailable.
            return TrimmerAvailable(arg, programId) && this.transformation.Execute(arg);
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var programId = GetProgramId(arguments);
            var arg = new TrimmerGetArguments(arguments, FilterByProgram(arguments, programId));
            if (!TrimmerAvailable(arg, programId))
            {
                return arg.CreateEmptyTrimmer();
            }

            return this.transformation.GetTrimmer(arg);
        }

        /// <summary>
        /// Combines three registers into one value: GMR detection (read-only, no program),
        /// microphone input (accessible, on the slot's program) and auxiliary input (read-only, FM
        /// program). The value must be allowed and at least one register must remain after
        /// filtering. Throws ArgumentException when the locator has no side.
        /// </summary>
        private static bool TrimmerAvailable(TrimmerTransformationArguments arguments, ProgramId? programId)
        {
            // All required input is available only if side is specified. For now we are showing trimmer only for specified side.
            if (arguments.TrimmerLocator.Side is null)
            {
                throw new System.ArgumentException("arguments.Locator.Side cannot be null!");
            }

            var microphoneInputValue = GetProdRegsValue(arguments, "MicrophoneInput", programId);
            var gmrDetectionValue = GetReadOnlyProdRegsValue(arguments, "GmrDetection", null);
            var fmInputValue = GetReadOnlyProdRegsValue(arguments, "AuxiliaryInput", ProgramId.Fm);
            var trimmerValues = AutoPhoneHelper.GetTrimmerValueFromProdRegsValues(gmrDetectionValue, microphoneInputValue, fmInputValue);

            return AllowedTrimmerValues.Contains(trimmerValues) && arguments.AccessibleProdRegs.Count > 0;
        }

        private static List<ProdRegsValue> FilterByProgram(TrimmerArgumentsBase arguments, ProgramId? programId)
        {
            // Keeps only registers whose locator program equals the parsed program; the filtered
            // list replaces the accessible registers in the copied arguments.
            return arguments.AccessibleProdRegs.Where(p => p.Locator.ProgramId.Equals(programId)).ToList();
        }

        private static string GetProdRegsValue(TrimmerTransformationArguments arguments, string prodRegsName, ProgramId? programId)
        {
            // Side is left unset so the arguments' own lookup falls back to the locator's side.
            return arguments.GetProdReg<StringProdRegs>(prodRegsName, program: programId)!.Value;
        }

        private static string GetReadOnlyProdRegsValue(TrimmerTransformationArguments arguments, string prodRegsName, ProgramId? programId)
        {
            // Read-only registers are looked up with the locator's side passed explicitly, since
            // this path bypasses the arguments' side defaulting.
            return ProdRegsUtil.GetProdReg<StringProdRegs>(
                arguments.ReadOnlyProdRegs!,
                prodRegsName,
                side: arguments.TrimmerLocator.Side,
                program: programId)!.Value;
        }

        private static ProgramId? GetProgramId(TrimmerTransformationArguments arguments)
        {
            // Any AutophoneSlot1 value that Enum.TryParse can't map to ProgramId yields null
            // rather than an error.
            if (!Enum.TryParse<ProgramId>(GetReadOnlyProdRegsValue(arguments, "AutophoneSlot1", null), out var programId))
            {
                return null;
            }

            return programId;
        }
    }
}
