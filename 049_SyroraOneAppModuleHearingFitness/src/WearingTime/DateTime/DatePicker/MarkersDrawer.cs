/*
 * Positions selection highlights over calendar cells placed inside an AbsoluteLayout: an ellipse
 * on the selected day and a rounded border across that day's week. Refresh(DateOnly) stores the
 * date and Refresh() redraws from the stored one. Both look up each day's cell centre in layout
 * coordinates through GetCellGlobalPosition. When a week crosses into the next month, it is split
 * into two bordered segments, one per month view.
 */
using System;
using System.Globalization;
using System.Linq;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.Calendar;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.DatePicker;

internal class MarkersDrawer
{
    /// <summary>
    /// Searched by year and month only; a date whose month has no view here gets no day marker and
    /// no week marker.
    /// </summary>
    private readonly MonthView[] _months;
    private readonly AbsoluteLayout _layout;
    private readonly Ellipse _dayMarker;
    private readonly Border _weekMarker;
    private readonly Border _supportingWeekMarker;
    private readonly CultureInfo _cultureInfo;
    /// <summary>
    /// Null until the first Refresh(DateOnly); while null, Refresh() hides all three markers.
    /// </summary>
    private DateOnly? _date;

    public MarkersDrawer(
        MonthView[] months,
        AbsoluteLayout layout,
        Ellipse dayMarker,
        Border weekMarker,
        Border supportingWeekMarker,
        CultureInfo cultureInfo)
    {
        _months = months;
        _layout = layout;
        _dayMarker = dayMarker;
        _weekMarker = weekMarker;
        _supportingWeekMarker = supportingWeekMarker;
        _cultureInfo = cultureInfo;
    }

    public void Refresh(DateOnly date)
    {
        _date = date;
        Refresh();
    }

    /// <summary>
    /// Redraws from the stored date, so it can be called again after layout changes without a date.
    /// </summary>
    public void Refresh()
    {
        if (_date is not { } date)
        {
            _dayMarker.Opacity = 0d;
            _weekMarker.Opacity = 0d;
            _supportingWeekMarker.Opacity = 0d;
            return;
        }

        // The position is the cell centre, so subtracting half of length centres the ellipse on
        // the cell.
        var position = GetCellGlobalPosition(date, out var length);      

        if (position is null)
        {
            _dayMarker.Opacity = 0d;
        }
        else
        {
            _dayMarker.HeightRequest = length;
            _dayMarker.WidthRequest = length;
            _dayMarker.TranslationX = position.Value.X - length / 2;
            _dayMarker.TranslationY = position.Value.Y - length / 2;
            _dayMarker.Opacity = 1d;            
        }

        // The week always spans seven days from the culture's week start; for example, Jan 29 to
        // Feb 4 gives a first segment Jan 29–31 and a supporting segment Feb 1–4.
        var firstDayOfWeekForDate = date.FirstDayOfWeek(_cultureInfo);
        var lastDayOfWeekForDate = firstDayOfWeekForDate.AddDays(6);
        var isOnChangingMonthTransition = firstDayOfWeekForDate.Month != lastDayOfWeekForDate.Month;

        if(isOnChangingMonthTransition)
        {
            var endOfMonth = new DateOnly(firstDayOfWeekForDate.Year, firstDayOfWeekForDate.Month, System.DateTime.DaysInMonth(firstDayOfWeekForDate.Year, firstDayOfWeekForDate.Month));
            var beginOfMonth = new DateOnly(lastDayOfWeekForDate.Year, lastDayOfWeekForDate.Month, 1);

            DrawWeekMarker(_weekMarker, firstDayOfWeekForDate, endOfMonth);
            DrawWeekMarker(_supportingWeekMarker, beginOfMonth, lastDayOfWeekForDate);
        }
        else
        {
            _supportingWeekMarker.Opacity = 0d;
            DrawWeekMarker(_weekMarker, firstDayOfWeekForDate, lastDayOfWeekForDate);
        }

        
    }


    private static bool IsMonthAndYearEqual(DateOnly a, DateOnly b)
    {
        return a.Year == b.Year && a.Month == b.Month;
    }

    private void DrawWeekMarker(Border marker, DateOnly firstDay, DateOnly lastDay)
    {
        // Hidden first, so a missing cell or zero length on either end leaves the marker
        // invisible.
        marker.Opacity = 0d;
        var firstDayPosition = GetCellGlobalPosition(firstDay, out var length);
        // The length from this second call overwrites the first one, so the last day's cell sets
        // the height.
        var lastDayPosition = GetCellGlobalPosition(lastDay, out length);

        if (firstDayPosition is null || lastDayPosition is null || length <= 0)
        {
            return;
        }

        // Spans from the left edge of the first cell to the right edge of the last: centres 20 and
        // 140 with length 40 give width 160 and x = 0.
        var width = lastDayPosition.Value.X - firstDayPosition.Value.X + length;

        var x = firstDayPosition.Value.X - length / 2;
        var y = firstDayPosition.Value.Y - length / 2;

        marker.TranslateTo(x, y, 0);
        marker.HeightRequest = length;
        marker.WidthRequest = width > 0 ? width : 0;
        marker.Opacity = 1d;
        // A corner radius of half the height rounds both ends fully.
        marker.StrokeShape = new RoundRectangle { CornerRadius = new(length / 2) };
        _dayMarker.HeightRequest = length;
        _dayMarker.WidthRequest = length;
    }

    private Point? GetCellGlobalPosition(DateOnly date, out double cellHeight)
    {
        var month = Array.Find(_months, x => IsMonthAndYearEqual(x.Date, date));

        var cell = month?.Cells.FirstOrDefault(x => x.DayNumber == date.Day);
        // A cell with no width yet is treated as not laid out and reported as missing.
        if (cell is null || cell.Width <= 0)
        {
            cellHeight = 0;
            return null;
        }

        VisualElement element = cell;

        var parent = element;
        var x = cell.Width / 2;
        var y = cell.Height / 2;

        // Adds each ancestor's position plus translation until _layout is reached: a centre of 20
        // in a cell at X 10 inside a month at X 100 gives 130.
        while (parent != _layout)
        {
            x += parent.X + parent.TranslationX;
            y += parent.Y + parent.TranslationY;
            parent = (VisualElement)parent.Parent;
        }

        // The vertical margins are included, so markers can cover the cell's full slot.
        cellHeight = cell.Height + cell.Margin.Top + cell.Margin.Bottom;

        return new Point(x, y);
    }
}
