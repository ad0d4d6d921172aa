/*
 * Builds an IVentHiCombinator selected by a type name string.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
	public interface IVentHiCombinatorFactory
	{
		IVentHiCombinator Create(string ventHiCombinatorType);
	}
}
