/*
 * Centers this label on a stored point by translating it by half its size, and reapplies that
 * whenever its size changes, so the label stays centered as layout settles.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.DailyGoal.RoundedPicker;

public partial class PickerPointLabel
{
    private Point? _position;

    public PickerPointLabel()
    {
        InitializeComponent();
        SizeChanged += (_, _) => AdjustPosition();
    }


    public void SetVisualState(string state)
    {
        VisualStateManager.GoToState(this, state);
    }

    public void SetPosition(double x, double y)
    {
        _position = new Point(x, y);
        AdjustPosition();
    }

    private void AdjustPosition()
    {
        // Until a point is set there is nothing to center on.
        if (_position == null) return;
        // Example: point (100, 50) with size 40 by 20 gives translation (80, 40).
        TranslationX = _position.Value.X - Width / 2;
        TranslationY = _position.Value.Y - Height / 2;
    }
}
