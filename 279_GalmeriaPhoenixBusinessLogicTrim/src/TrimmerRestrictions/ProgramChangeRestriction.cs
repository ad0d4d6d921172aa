/*
 * Restricts program change on an instrument whose HIKey reports no push button of any kind.
 */
using System;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{   [Serializable]
    public class ProgramChangeRestriction : TrimmerRestriction
    {
        public override bool Applicable(RestrictionArguments arguments)
        {
            return !arguments.HIKey.HasAnyPushButton();
        }
    }
}
