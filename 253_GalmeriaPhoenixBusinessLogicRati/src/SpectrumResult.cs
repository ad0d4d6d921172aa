namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

/// <summary>
/// Pairs values with their frequencies; returned by the four spectrum prediction methods of
/// INativeRationaleApi.
/// </summary>
public class SpectrumResult
{
    public double[] Values { get; }
    public double[] Frequencies { get; }

    public SpectrumResult(double[] values, double[] frequencies)
    {
        Values = values;
        Frequencies = frequencies;
    }
}
