namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Column series of a <see cref="StackedCurve"/> whose columns stand on each other (IsStacked).
	/// </summary>
	public class StackedColumnSeries : ColumnSeries
	{
	}
}
