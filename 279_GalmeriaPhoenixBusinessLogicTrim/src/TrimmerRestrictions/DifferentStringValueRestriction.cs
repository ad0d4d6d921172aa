using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
	/// <summary>
	/// Gets a value indicating if a setting is restricted from changing by a set of string values that must not be the same.
	/// </summary>
	public class DifferentStringValueRestriction : TrimmerRestriction
	{
        /// <summary>
        /// The inner instance is shared and changed on every call, so calls that run at the same
        /// time can see each other's locators.
        /// </summary>
        private readonly SameStringValueRestriction sameStringValueRestriction = new SameStringValueRestriction();

        /// <summary>
        /// { get; }
        /// </summary>
		public override string[] InvalidateWhenProdRegsChanges { get { return ProdRegsLocators; } }

        /// <summary>
        /// The routed prodreg locators(s)
        /// </summary>
        [XmlArray("ProdRegsLocators")]
        public string[] ProdRegsLocators { get; set; }

        /// <summary>
        /// Checks if the restriction applies to the given setting.
        /// </summary>
        /// <param name="arguments">The arguments to the restriction.</param>
        /// <returns>True if the restriction is applicable; otherwise, false.</returns>
        public override bool Applicable(RestrictionArguments arguments)
        {
            // The locators are copied onto the inner restriction on every call so that it always
            // matches the current ProdRegsLocators, and the result is then negated.
            sameStringValueRestriction.ProdRegsLocators = ProdRegsLocators;
            return !sameStringValueRestriction.Applicable(arguments);
        }
    }
}
