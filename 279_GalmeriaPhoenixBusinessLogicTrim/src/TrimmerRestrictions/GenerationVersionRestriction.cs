using System;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// check if restriction is applicable based on the Side and the version. RestrictionParameter
    /// </summary>
    [Serializable]
    public class GenerationVersionRestriction : TrimmerRestriction
    {
        /// <summary>
        /// The minimal Generation of instrument for the restriction to be applicable
        /// </summary>
        [XmlAttribute]
        public string MinimalTargetVersion { get; set; }

        /// <summary>
        /// Indicate if the restriction must be reversed. A restriction must apply on versions 
        /// that are NOT inside the restriction specification
        /// </summary>
        [XmlAttribute]
        public bool ReverseRestriction { get; set; }

        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="arguments"></param>
        public override bool Applicable(RestrictionArguments arguments)
        {
            // Only the first instrument's generation is compared, so a mixed pair is judged by
            // whichever side enumerates first.
            Version targetVersion = arguments.InstrumentSelection.AsEnumerable().First().GetGeneration();
            // With no minimum configured, the result depends on ReverseRestriction alone:
            // applicable unless reversed.
            if (MinimalTargetVersion == null)
                return !ReverseRestriction;
            // XOR flips the comparison when reversed; for example with minimum 2.1, generation 2.3
            // gives true, or false when reversed.
            return ReverseRestriction ^ targetVersion >= Version.Parse(MinimalTargetVersion);
        }
    }
}
