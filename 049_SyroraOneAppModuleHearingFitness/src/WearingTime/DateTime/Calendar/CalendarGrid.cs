/*
 * A grid that, when FixCellRatio is set, gives every row the height of one column's width so the
 * cells come out square.
 */
namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.Calendar;

public class CalendarGrid : Grid
{
    private bool _firstMeasurementDone;

    public bool FixCellRatio { get; set; }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
        // Runs only on the first measure, so FixCellRatio must be set before then. For example,
        // width 360, 7 columns, spacing 5 and no padding give (360-30)/7 ≈ 47.1 per row.
        if (!_firstMeasurementDone && FixCellRatio)
        {
            var size = (widthConstraint - ColumnSpacing * (ColumnDefinitions.Count - 1) - Padding.Left - Padding.Right) / ColumnDefinitions.Count;

            foreach (var row in RowDefinitions)
            {
                row.Height = size;
            }

            _firstMeasurementDone = true;
        }

        return base.OnMeasure(widthConstraint, heightConstraint);
    }

}
