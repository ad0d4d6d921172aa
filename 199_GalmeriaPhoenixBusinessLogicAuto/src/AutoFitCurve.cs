/*
 * Groups an input signal, an output signal and a gain transfer function with the
 * AutoFitAidedCurveType naming the curve.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

public class AutoFitCurve
{
    public InputSignal RemInput { get; set; }
    public AcousticalSignal RemOutput { get; set; }
    public AcousticalTransferFunction RemGain { get; set; }
    public AutoFitAidedCurveType AidedCurveType { get; set; }
}
