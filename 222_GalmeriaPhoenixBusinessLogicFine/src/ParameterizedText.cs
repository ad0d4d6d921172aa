/*
 * A text id paired with parameter tuples, each holding a left priority, a left value and a right
 * value.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class ParameterizedText
{
    internal string TextId { get; set; }

    internal (int leftOrderOfPriority, string leftValue, string rightValue)[] Parameters { get; set; }
}
