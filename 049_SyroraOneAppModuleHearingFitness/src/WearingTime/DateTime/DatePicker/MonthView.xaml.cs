/*
 * Shows one month of the calendar control under a label with the month and year. The Date property
 * sets which month is shown. Taps on day numbers are turned into full dates.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Bindables.Maui;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.Calendar;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.DatePicker;

/// <summary>
/// A control used by DatePicker control as part of the calendar. Derives from VerticalStackLayout.
/// </summary>
public partial class MonthView : VerticalStackLayout
{
    /// <summary>
    /// Passed through from the calendar control so MarkersDrawer can locate cells by day number.
    /// </summary>
    public ReadOnlyCollection<CalendarCell> Cells => CalendarControl.Cells;

    [BindableProperty(typeof(DateOnly), OnPropertyChanged = nameof(OnDatePropertyChanged))]
    public static readonly BindableProperty DateProperty;

    public IObservable<DateOnly> DateTapped { get; }

    public MonthView()
    {
        InitializeComponent();

        // Date is read when each tap arrives, so taps map to whichever month is shown at that
        // moment.
        DateTapped = CalendarControl.DayTapped.Select(day => new DateOnly(Date.Year, Date.Month, day));
    }

    private static void OnDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only a change of month or year redraws; a new day in the same month, or a default date,
        // is ignored.
        if (bindable is MonthView { } month
            && newValue is DateOnly date
            && oldValue is DateOnly oldDate
            && date != default
            && (oldDate.Month != date.Month || oldDate.Year != date.Year))
        {
            month.OnDateChanged();
        }
    }

    private void OnDateChanged()
    {
        CalendarControl.MonthDate = Date;
        CalendarControl.Enabled = true;
        // No format provider is passed, so the month name follows the current culture.
        MonthLabel.Text = Date.ToString("MMMM yyyy");
    }
}
