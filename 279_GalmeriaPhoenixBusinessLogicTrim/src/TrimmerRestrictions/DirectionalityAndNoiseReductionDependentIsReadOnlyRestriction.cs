using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Makes a control read-only based on beam former pattern and noise reduction control settings
    /// </summary>
    public class DirectionalityAndNoiseReductionDependentIsReadOnlyRestriction : DirectionalityAndNoiseReductionDependentRestriction
    {
        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="arguments"></param>
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            // The control becomes read-only exactly when the shared beam former and noise
            // reduction check reports a restriction; misconfiguration throws ArgumentException.
            return IsRestricted(arguments);
        }
    }
}
