/*
 * Exposes a string trimmer that chooses which phone program fills the autophone slot, stored in
 * the AutophoneSlot1 prod reg. The offered slots are the program names of the setups on the
 * trimmer's side whose template is one of the three phone templates, plus the Autophone name.
 * GetTrimmer turns the GmrDetection, microphone input and auxiliary input prod regs into a code
 * through AutoPhoneHelper, maps that code to a template, and disables the slots whose program uses
 * a different template. Execute checks the requested value against the same slot list and writes
 * it only when it differs. GetSlotIdUpdate returns the first program with a given template, or
 * Autophone when none matches.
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
    internal class AutoPhoneSlotProgramAssignmentTransformation : ITrimmerTransformation, ILoggable
    {
        private const string AutophoneSlotProdRegName = "AutophoneSlot1";
        private const string GmrDetectionProdRegName = "GmrDetection";
        private const string MicrophoneInputProdRegName = "MicrophoneInput";
        private const string AuxiliaryInputProdRegName = "AuxiliaryInput";
        private const string AutophoneProgramName = "Autophone";

        private static string phoneMicTemplateName = "PTM.Template.PhoneMic";
        private static string phoneCoilTemplateName = "PTM.Template.PhoneCoil";
        private static string phoneMicCoilTemplateName = "PTM.Template.PhoneMicCoil";

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AutoPhoneSlotProgramAssignmentTransformation([Instance(IsOptional = true)]ILogging<AutoPhoneSlotProgramAssignmentTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name
        {
            get { return "AutoPhoneSlotProgramAssignmentTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // The value is checked against the slot list before anything is written, so a name
            // that is not offered throws instead of being stored; GetSlotIds itself throws when
            // the trimmer definition has no side.
            if (!GetSlotIds(arguments).Contains(arguments.TrimmerChangeAction.Value))
            {
                throw new ArgumentException("Value is not in possible values collection.");
            }

            StringProdRegs autophoneSlot = GetAutophoneSlot(arguments);
            // When the requested slot is already stored, the prod reg is left as it is and false
            // reports that nothing changed.
            if (autophoneSlot.Value.Equals(arguments.TrimmerChangeAction.Value))
            {
                return false;
            }
            autophoneSlot.Value = arguments.TrimmerChangeAction.Value;
            return true;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            StringProdRegs gmrDetection = GetGmrDetection(arguments);
            StringProdRegs microphoneInput = GetMicInput(arguments);
            StringProdRegs auxiliaryInput = GetAuxInput(arguments);
            // GetProgramTemplate turns the helper's "M", "T" or "MT" code into a phone template;
            // any other code gives null, which makes every phone slot disabled in
            // GetDisabledValues.
            string programTemplate = GetProgramTemplate(AutoPhoneHelper.GetTrimmerValueFromProdRegsValues(gmrDetection.Value, microphoneInput.Value, auxiliaryInput.Value));
            var possibleValues = GetSlotIds(arguments);
            var autophoneSlot = GetAutophoneSlot(arguments);
            StrictSide side = arguments.TrimmerLocator.Side.Value;

            // The disabled list is built before the current slot is validated, so an invalid
            // stored slot still throws after this work.
            string[] disabledVaues = GetDisabledValues(arguments, side, programTemplate, possibleValues);
            // The stored slot must be one of the offered names; the trimmer is never built around
            // a value it could not offer.
            if (!possibleValues.Contains(autophoneSlot.Value))
            {
                throw new ArgumentException("Value is not in possible values collection.");
            }
            TrimmerState trimmer = arguments.CreateDefaultStringTrimmer(autophoneSlot.Value);
            trimmer.TrimmerValue.PossibleValues = possibleValues.ToArray();
            trimmer.TrimmerValue.DisabledValues = disabledVaues.ToArray();
            // The slot is read-only when GmrDetection holds "Disable"; the prod reg is fetched
            // again here rather than reusing gmrDetection.
            trimmer.TrimmerValue.IsReadOnly = GetGmrDetection(arguments).Value.Equals("Disable");
            return trimmer;
        }

        private string[] GetDisabledValues(TrimmerGetArguments arguments, StrictSide side, string programTemplate, IList<string> slots)
        {
            var programSetups = arguments.InstrumentSelectionData.Value(side).Programs.ProgramSetups;
            // Example: P1 uses PhoneMic and P2 uses PhoneCoil, and the current template is
            // PhoneMic, so P2 is disabled while P1 and Autophone stay selectable. Programs outside
            // the slot list are never reported, and the Autophone name is never disabled.
            return programSetups.Where(p => p.ProgramTemplate != programTemplate).Select(p => p.ProgramId.ToProgramName()).Where(s => slots.Contains(s) && s != AutophoneProgramName).ToArray();
        }

        private static IList<string> GetSlotIds(TrimmerTransformationArguments arguments)
        {
            if (!arguments.TrimmerDefinition.Side.HasValue)
            {
                throw new ArgumentException(string.Format("We need side to do the {0} transformation.", typeof(AutoPhoneSlotProgramAssignmentTransformation).Name));
            }
            StrictSide side = arguments.TrimmerDefinition.Side.Value;
            var programSetups = arguments.InstrumentSelectionData.Value(side).Programs.ProgramSetups;
            // Only setups with one of the three phone templates become candidate slots, in the
            // order the setups are listed.
            var result = programSetups.Where(item => item.ProgramTemplate.Equals(phoneMicTemplateName) || item.ProgramTemplate.Equals(phoneCoilTemplateName) || item.ProgramTemplate.Equals(phoneMicCoilTemplateName)).Select(item => item.ProgramId.ToProgramName()).ToList();
            // The Autophone id (no phone program) is always offered, even when no phone program exists, so the
            // list is never empty.
            result.Add(ProgramId.Autophone.ToProgramName());
            return result;
        }

        internal static StringProdRegs GetAutophoneSlot(TrimmerTransformationArguments arguments)
        {
            return arguments.GetProdReg<StringProdRegs>(AutophoneSlotProdRegName);
        }

        internal static StringProdRegs GetGmrDetection(TrimmerTransformationArguments arguments)
        {
            return arguments.GetProdReg<StringProdRegs>(GmrDetectionProdRegName);
        }

        internal static StringProdRegs GetMicInput(TrimmerTransformationArguments arguments)
        {
            // The microphone and auxiliary inputs come from the read-only prod regs, while the
            // slot and GmrDetection are looked up through the arguments' own GetProdReg.
            return arguments.ReadOnlyProdRegs.GetProdReg<StringProdRegs>(MicrophoneInputProdRegName);
        }

        internal static StringProdRegs GetAuxInput(TrimmerTransformationArguments arguments)
        {
            return arguments.ReadOnlyProdRegs.GetProdReg<StringProdRegs>(AuxiliaryInputProdRegName);
        }

        internal static string GetProgramTemplate(string autophoneProgramValue)
        {
            switch (autophoneProgramValue)
            {
                case "M":
                    return phoneMicTemplateName;
                case "T":
                    return phoneCoilTemplateName;
                case "MT":
                    return phoneMicCoilTemplateName;
                default:
                    return null;
            }
        }

        internal static string GetSlotIdUpdate(TrimmerTransformationArguments arguments, StrictSide side, string programTemplate)
        {
            InstrumentSelectionData data = arguments.InstrumentSelectionData.Value(side);
            // A null template skips the search, and only the first setup with the matching
            // template is used.
            var programSetup = programTemplate != null ? data.Programs.ProgramSetups.FirstOrDefault(ps => ps.ProgramTemplate.Equals(programTemplate)) : null;

            // With no matching program, the slot falls back to the Autophone name, which
            // GetSlotIds always offers.
            if (programSetup == null)
            {
                return AutophoneProgramName;
            }

            return programSetup.ProgramId.ToProgramName();
        }
    }
}
