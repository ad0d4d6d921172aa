/*
 * A label that centres itself on a given point by translating back by half its size, and
 * recomputes this whenever its size changes so the centre stays put as the text changes.
 */
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public class CenterPivotLabel : Label
{
    private double _positionX;
    private double _positionY;
    private bool _isRepositionAxisXEnabled;

    public CenterPivotLabel()
    {
        SizeChanged += (_, _) => Reposition();
    }

    public void SetPosition(double x, double y)
    {
        _positionX = x;
        _positionY = y;
        Reposition();
    }

    private void Reposition()
    {
        // Horizontal centring is off by default, so x is ignored until EnableRepositionAxisX is
        // called; width 40 at x 100 gives TranslationX 80. Toggling takes effect only at the next
        // SetPosition or size change.
        if (_isRepositionAxisXEnabled)
            TranslationX = -Width / 2 + _positionX;

        TranslationY = -Height / 2 + _positionY;
    }

    public void EnableRepositionAxisX()
    {
        _isRepositionAxisXEnabled = true;
    }

    public void DisableRepositionAxisX()
    {
        _isRepositionAxisXEnabled = false;
    }
}
