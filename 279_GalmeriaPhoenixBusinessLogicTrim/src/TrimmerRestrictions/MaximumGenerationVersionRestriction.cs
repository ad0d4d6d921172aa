using System;
using System.Linq;
using System.Xml.Serialization;
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// check if restriction is applicable based on the Side and the version. RestrictionParameter
    /// </summary>
    [Serializable]
    public class MaximumGenerationVersionRestriction : TrimmerRestriction
    {
        /// <summary>
        /// The maximal Generation of instrument for the restriction to be applicable
        /// </summary>
        [XmlAttribute]
        public string EndTargetVersion { get; set; }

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
            return IsGenerationRestricted(arguments);
        }

        /// <summary>
        /// Helper method to help decide predicates based on selected instruments
        /// </summary>
        protected bool IsGenerationRestricted(RestrictionArguments arguments)
        {
            Version targetVersion = arguments.InstrumentSelection.AsEnumerable().First().GetGeneration();
            // EndTargetVersion must be set and parsable; Version.Parse throws on null or malformed
            // text.
            return targetVersion <= Version.Parse(EndTargetVersion);
        }
    }

    /// <summary>
    /// check if restriction is applicable based on the Side and the version. RestrictionParameter
    /// This is a ReadOnly flavored restricton
    /// </summary>
    [Serializable]
    public class MaximumGenerationVersionReadOnlyRestriction : MaximumGenerationVersionRestriction
    {
        /// <summary>
        /// Not applicable
        /// </summary>
        public override bool Applicable(RestrictionArguments arguments) => false;

        /// <summary>
        /// Is ReadOnly
        /// </summary>
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            // ReverseRestriction only affects read-only status here, since Applicable always
            // returns false.
            if (ReverseRestriction)
                return !IsGenerationRestricted(arguments);
            else
                return IsGenerationRestricted(arguments);
        }

        /// <summary>
        /// Default Ctor
        /// </summary>
        public MaximumGenerationVersionReadOnlyRestriction() : base() { }

    }
}
