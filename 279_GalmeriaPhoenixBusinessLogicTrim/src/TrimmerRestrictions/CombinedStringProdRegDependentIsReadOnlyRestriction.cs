using System;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Read Only restrictions based on multiple string values of ProdRegs. It combines the restrictions using either 'and' or 'or'.
    /// </summary>
    [Serializable]
    public class CombinedStringProdRegDependentIsReadOnlyRestriction : TrimmerRestriction
    {
        /// <summary>
        /// { get; }
        /// </summary>
        public override string[] InvalidateWhenProdRegsChanges
        {
            get
            {
                // The arrays are joined in the order of RestrictedValues. Duplicate paths are
                // kept, and a null RestrictedValues throws.
                return (from x in RestrictedValues
                       from s in x.InvalidateWhenProdRegsChanges
                       select s).ToArray();
            }
        }

        /// <summary>
        /// The restricted values.
        /// </summary>
        [XmlArray("RestrictedValues")]
        public StringProdRegDependentIsReadOnlyRestriction[] RestrictedValues { get; set; }

        /// <summary>
        /// The type of condition to use (All or Any).
        /// </summary>
        [XmlAttribute("ConditionType")]
        public string ConditionType { get; set; }

        /// <summary>
        /// Checks if the restriction applies to the given setting.
        /// </summary>
        /// <param name="arguments">The arguments to the restriction.</param>
        /// <returns>True if the restriction is applicable; otherwise, false.</returns>
        public override bool Applicable(RestrictionArguments arguments)
        {
            return false;
        }

        /// <summary>
        /// Checks whether the given value is read-only
        /// </summary>
        /// <param name="arguments">Arguments instance</param>
        /// <returns>True if read-only, false otherwise.</returns>
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            // The comparison ignores case, so "all", "All" and "ALL" all match. A null
            // ConditionType throws before the switch.
            switch (ConditionType.ToUpperInvariant())
            {
                case "ALL":
                    // With an empty RestrictedValues, All returns true and Any returns false.
                    return RestrictedValues.All(x => x.IsReadOnly(arguments));
                case "ANY":
                    return RestrictedValues.Any(x => x.IsReadOnly(arguments));
                default:
                    throw new ArgumentOutOfRangeException($"The value for {nameof(this.ConditionType)}: {ConditionType} is not known. Valid conditions are 'All' and 'Any'.");
            }
        }
    }
}
