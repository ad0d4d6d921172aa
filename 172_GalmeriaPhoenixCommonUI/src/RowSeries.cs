namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Series of a curve shown as horizontal bars (rows), one per point value.
	/// </summary>
	public class RowSeries : OxyPlot.Wpf.BarSeries
	{
	}
}
