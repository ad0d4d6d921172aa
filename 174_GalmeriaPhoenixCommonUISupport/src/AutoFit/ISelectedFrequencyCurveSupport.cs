/*
 * Shows or hides the selected frequency range curve, or reverts that curve.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface ISelectedFrequencyCurveSupport
    {
        void RevertFrequencyRangeCurve();

        void ShowSelectedFrequencyRangeCurve(bool isShown);
    }
}
