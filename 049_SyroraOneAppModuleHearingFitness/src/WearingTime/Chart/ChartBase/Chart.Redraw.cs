namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public abstract partial class Chart
{
    /// <summary>
    /// Asks the graphics view to draw again; Draw then renders the current data, position and top value.
    /// </summary>
    public void Redraw() => GraphicsView.Invalidate();
}
