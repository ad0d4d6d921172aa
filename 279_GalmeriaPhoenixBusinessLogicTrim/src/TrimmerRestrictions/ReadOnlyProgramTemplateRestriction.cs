/*
 * Uses the program-template check to decide read-only state, and never applies the restriction
 * itself.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class ReadOnlyProgramTemplateRestriction : ProgramTemplateRestriction
    {
        public override bool Applicable(RestrictionArguments arguments)
        {
            return false;
        }

        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            return CreateRestriction(arguments);
        }
    }
}
