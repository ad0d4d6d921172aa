/*
 * Makes a setting read-only when exactly one possible value exists. Zero values or several leave
 * it editable.
 */
using System;
using System.Linq;
using System.Xml.Serialization;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class PossibleValuesRestriction : TrimmerRestriction
    {
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            if (arguments.PossibleValues.Count() == 1)
            {
                return true;
            }

            return false;
        }
    }

}
