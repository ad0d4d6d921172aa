/*
 * Copies the last dot-separated part of each program's template name from the instrument selection
 * into the ProgramInfo registers InfoProgramTemplateOnP1 to InfoProgramTemplateOnP4. It does this
 * for both sides and returns whether any register changed.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal static class InfoProgramTemplateValidator
    {
        private static readonly (ProgramId program, string propertyName)[] InfoProgramTemplateProperties =
        [
            (ProgramId.Program1, "InfoProgramTemplateOnP1"),
            (ProgramId.Program2, "InfoProgramTemplateOnP2"),
            (ProgramId.Program3, "InfoProgramTemplateOnP3"),
            (ProgramId.Program4, "InfoProgramTemplateOnP4"),
        ];


        private const string Default = "";

        internal static bool ValidateProgramTemplateSettings(SessionData sessionData)
        {
            // The non-short-circuiting | makes sure both sides are updated.
            return ValidateProgramTemplateSettings(sessionData, StrictSide.Left) | ValidateProgramTemplateSettings(sessionData, StrictSide.Right);
        }

        internal static bool ValidateProgramTemplateSettings(SessionData sessionData, StrictSide side)
        {
            HIProdRegs prodRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side);

            bool modified = false;
            ProdRegsUnit generalUnit = prodRegs.GeneralUnits.SingleOrDefault(gu => gu.Name.Equals("ProgramInfo"));
            if(generalUnit == null)
            {
                // Without a ProgramInfo unit the side is skipped and reported as unmodified.
                return false;
            }

            var instrumentSelectionData = sessionData.InstrumentSelection.Value(side);

            foreach(var (program, propertyName) in InfoProgramTemplateProperties)
            {
                StringProdRegs infoProgramTemplate = generalUnit.StringValue.SingleOrDefault(property => property.Name.Equals(propertyName));
                if(infoProgramTemplate == null)
                {
                    // Stops at the first missing register and reports false, leaving registers for
                    // later programs untouched.
                    return false;
                }

                // Example: template "a.b.c" splits into three parts and "c" is stored; a template
                // without dots is stored whole.
                var programTemplateSplitted = instrumentSelectionData.Programs[program]?.ProgramTemplate?.Split('.');
                // A null program or template gives a null split result, so Default is stored
                // instead.
                string sValue = programTemplateSplitted == null ? Default : programTemplateSplitted.Last();

                if(!infoProgramTemplate.Value.Equals(sValue))
                {
                    infoProgramTemplate.Value = sValue;
                    modified = true;
                }
            }

            return modified;
        }
    }
}
