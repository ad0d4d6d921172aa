/*
 * Settable holder for the integer values a range trimmer may take.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    internal class RangeTrimmerPossibleValues :  IRangeTrimmerPossibleValues
    {
        public int[] PossibleValues { get; set; }
    }
}
