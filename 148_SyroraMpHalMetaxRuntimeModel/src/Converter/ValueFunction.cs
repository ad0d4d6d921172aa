/*
 * One conversion expression with its direction; its range starts as the full double span.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Converter;

internal class ValueFunction
{
    public Range<double> Range { get; private set; }
    public string Expression { get; set; }
    public ValueFunctionType ValueFunctionType { get; set; }

    public ValueFunction()
    {
        this.Range = new Range<double>(double.MinValue,double.MaxValue);
    }
}
