/*
 * Output spectrum kinds, with explicit values 0 to 2.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public enum OutputSpectrumType
    {
        Output = 0,
        Percentile30 = 1,
        Percentile99 = 2,
    }
}
