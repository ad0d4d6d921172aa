using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Empties a control based on beam former pattern and noise reduction control settings
    /// </summary>
    public class DirectionalityAndNoiseReductionDependentIsEmptyRestriction : DirectionalityAndNoiseReductionDependentRestriction
    {
        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="arguments"></param>
        public override bool IsEmpty(RestrictionArguments arguments)
        {
            // The control is emptied exactly when the shared beam former and noise reduction check
            // reports a restriction; a misconfigured instance throws ArgumentException here.
            return IsRestricted(arguments);
        }
    }
}
