/*
 * Settable holder for the string values a trimmer may take.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    internal class StringTrimmerPossibleValues : IStringTrimmerPossibleValues
    {
        public string[] PossibleValues { get; set; }
    }
}
