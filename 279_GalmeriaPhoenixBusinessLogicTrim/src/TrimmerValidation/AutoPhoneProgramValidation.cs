/*
 * Handles a trimmer change whose value selects phone input: "M", "T" or "MT". It picks the
 * matching program template and looks up that side's program with the template, falling back to
 * Program4. The program name is written into every "AutophoneSlot1" setting queued for
 * legalization on that side. The trimmers to validate are always returned unchanged.
 */
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.Gains;
using Galmeria.Phoenix.Composition;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class AutoPhoneProgramValidation : ITrimmersValidation, ILoggable
    {
        public ILogging Logging { get; private set; }
        /// <summary>
        /// Template names that identify the phone programs among the side's program setups.
        /// </summary>
        private static string phoneMicTemplateName = "PTM.Template.PhoneMic";
        private static string phoneCoilTemplateName = "PTM.Template.PhoneCoil";
        private static string phoneMicCoilTemplateName = "PTM.Template.PhoneMicCoil";

        [ImportingConstructor]
        public AutoPhoneProgramValidation([Instance(IsOptional = true)] ILogging<AutoPhoneProgramValidation> logging = null)
        {
            Logging = logging;
        }

        public string Name => nameof(AutoPhoneProgramValidation);

        /// <summary>
        /// This validation class sets the program used when AssistedPhoneArbitration is in Auto mode.
        /// Program depends on the value of the changed trimmer
        /// </summary>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            var newTrimmerValue = arguments.ChangeAction as TrimmerAction;
            // Other values leave every setting untouched and only pass the trimmers through.
            switch (newTrimmerValue.Value)
            {
                case "M":
                    SetPhoneProgram(arguments, newTrimmerValue.Locator.Side.Value, phoneMicTemplateName);
                    break;

                case "T":
                    SetPhoneProgram(arguments, newTrimmerValue.Locator.Side.Value, phoneCoilTemplateName);
                    break;

                case "MT":
                    SetPhoneProgram(arguments, newTrimmerValue.Locator.Side.Value, phoneMicCoilTemplateName);
                    break;

                default:
                    break;
            }

            return arguments.TrimmersToValidate;
        }

        private static void SetPhoneProgram(TrimmerValidateArguments arguments, StrictSide side, string programTemplate)
        {
            // Lazy filter; the name comparison is exact and case-sensitive.
            var modifiableProdRegsToLegalize = arguments.ProdRegsToLegalize.Where(item => item.Name.Equals("AutophoneSlot1"));
            // Takes the first program setup whose template matches. With no match, Program4 is
            // used, so the slot always receives a program name.
            var programId = arguments.InstrumentSelectionData.Value(side).Programs.ProgramSetups.FirstOrDefault(ps => (ps.ProgramTemplate.Equals(programTemplate)))?.ProgramId ?? ProgramId.Program4;

            foreach (var prodToLegalize in modifiableProdRegsToLegalize)
            {
                // Entries for other sides are skipped, so only the changed side's slot is written.
                if (prodToLegalize.Side.Equals(side))
                {
                    // The queued entry only identifies the setting; the value is written to the
                    // matching entry in the full ProdRegs list.
                    var phoneStringProdReg = ProdRegsUtil.Find(arguments.ProdRegs, prodToLegalize) as StringProdRegs;
                    phoneStringProdReg.Value = programId.ToProgramName();
                }
            }
        }
    }
}
