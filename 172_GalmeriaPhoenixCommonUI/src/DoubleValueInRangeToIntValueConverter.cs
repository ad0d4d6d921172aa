/*
 * Closes the generic in-range converter base for double input and int output.
 */
namespace Galmeria.Phoenix.CommonUI;

public class DoubleValueInRangeToIntValueConverter : ValueInRangeToNumberConverterBase<double, int>
{
}
