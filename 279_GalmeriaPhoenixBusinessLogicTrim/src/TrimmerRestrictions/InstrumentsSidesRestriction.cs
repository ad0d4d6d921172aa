using System;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Restricts a control based on the number of instrument sides the selected configuration has.
    /// </summary>
    [Serializable]
    public class InstrumentsSidesRestriction : TrimmerRestriction
    {
        /// <summary>
        /// Restriction will be applicable when this value is different from the value read from the selected configuration.
        /// </summary>
        [XmlAttribute]
        public bool HasBoth { get; set; }

        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="arguments"></param>
        public override bool Applicable(RestrictionArguments arguments)
        {
            // The restriction applies when the fitted side count disagrees with HasBoth.
            if (HasBoth)
            {
                //if the control should be restricted then the configuration should not have both sides
                return !arguments.InstrumentSelection.HasBoth();
            }
            else
            {
                //if the control should be restricted then the configuration should have both sides
                return arguments.InstrumentSelection.HasBoth();
            }
        }
    }
}
