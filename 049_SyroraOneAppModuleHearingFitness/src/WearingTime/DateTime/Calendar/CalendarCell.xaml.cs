/*
 * Shows one calendar day: the day number in the label, or an ellipse placeholder when no day is
 * set, with unavailable days dimmed. The change handler reads Available, so set Available before
 * DayNumber for the dimming to apply.
 */
using Bindables.Maui;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.Calendar;

public partial class CalendarCell
{
    [BindableProperty(typeof(int?), OnPropertyChanged = nameof(OnDayNumberChanged))]
    public static readonly BindableProperty DayNumberProperty;

    public bool Available { get; set; } = true;

    public Label DayNumberLabel => CellLabel;

    public CalendarCell()
    {
        InitializeComponent();
    }

    public CalendarCell(int? dayNumber) : this()
    {
        DayNumber = dayNumber;
    }

    /// <summary>
    /// Switches opacity between the label and the ellipse. For example, DayNumber 5 with Available
    /// false shows "5" at 0.3 opacity, while null blanks the label and shows the ellipse.
    /// </summary>
    private static void OnDayNumberChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CalendarCell calendarCell)
        {
            if (newValue != null)
            {
                calendarCell.CellLabel.Text = newValue.ToString();
                calendarCell.CellLabel.Opacity = 1;
                calendarCell.EllipsePlaceholder.Opacity = 0;

                if (!calendarCell.Available)
                {
                    calendarCell.CellLabel.Opacity = 0.3;
                }
            }
            else
            {
                calendarCell.CellLabel.Text = string.Empty;
                calendarCell.CellLabel.Opacity = 0;
                calendarCell.EllipsePlaceholder.Opacity = 1;
            }
        }
    }
}
