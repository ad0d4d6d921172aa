/*
 * Six comparison operators; Equal is member zero and the enum default.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
	public enum ComparisonPredicate
	{
		Equal,
		Unequal,
		LessThan,
		LessThanOrEqualTo,
		GreaterThan,
		GreaterThanOrEqualTo
	}
}
