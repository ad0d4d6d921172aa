/*
 * Shows one month as a grid of 42 day cells that are built once in the constructor and then
 * refilled in place. A change of MonthDate to another month, or a change of Enabled, leads to
 * ChangeMonth. If the calendar is enabled, ChangeMonth queues work on the main-thread scheduler
 * that optionally fades the grid out, writes day numbers offset by the culture's first day of the
 * week, collapses unused trailing rows and fades back in. Tapping a cell whose label holds a
 * number publishes that number through DayTapped.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Point = System.Drawing.Point;
using System.Globalization;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Bindables.Maui;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.HearingFitness.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.Calendar;

public partial class Calendar : VerticalStackLayout
{
    private static readonly bool _isDaysOfTheWeekHeaderVisibleDefault = true; //this needs to be initialized before initializer for properties

    /// <summary>
    /// Six rows of seven cells, enough for any month: the worst case is a leading offset of 6 plus
    /// 31 days, which is 37 cells.
    /// </summary>
    private const int ContentLength = 42;
    private const int DaysInWeek = 7;
    private const uint FadeDuration = 100;
    private readonly Subject<int>  _subjectOfDateTapped = new();
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    private readonly IDateTimeProvider _dateTimeProvider;
    /// <summary>
    /// A cell's list index equals its grid position, row * 7 + column, so ResetContent and
    /// SetLastRow can index cells directly.
    /// </summary>
    private List<CalendarCell> _cells = new();
    private readonly int _firstDayShift;
    /// <summary>
    /// ResetContent sets these two fields and SetLastRow reads them, so ResetContent must run
    /// first.
    /// </summary>
    private int _firstCellOffset;
    private int _daysInCurrentMonth;


    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnEnabledChanged))]
    public static readonly BindableProperty EnabledProperty;

    [BindableProperty(typeof(DateOnly), OnPropertyChanged = nameof(OnMonthDateChanged))]
    public static readonly BindableProperty MonthDateProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty EnableOnMonthChangeAnimationProperty;

    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(IsDaysOfWeekVisibleChanged), DefaultValueField = nameof(_isDaysOfTheWeekHeaderVisibleDefault))]
    public static readonly BindableProperty IsDaysOfTheWeekHeaderVisibleProperty;

    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnFixCellRatioChanged))]
    public static readonly BindableProperty FixedCellRatioProperty;

    public ReadOnlyCollection<CalendarCell> Cells => _cells.AsReadOnly();

    public IObservable<int> DayTapped => _subjectOfDateTapped.AsObservable();

    public Calendar()
        : this(Application.Current!.ResolveService<IPerformanceMeasurementService>(), Application.Current!.ResolveService<IDateTimeProvider>())
    { }

    private Calendar(IPerformanceMeasurementService performanceMeasurementService, IDateTimeProvider dateTimeProvider)
    {
        _performanceMeasurementService = performanceMeasurementService;
        _dateTimeProvider = dateTimeProvider;

        InitializeComponent();

        // Uses the DayOfWeek numbering, where Sunday is 0, so a Monday-first culture gives 1.
        _firstDayShift = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

        SetContent();
    }

    /// <summary>
    /// Splits a cell index into grid coordinates, for example 15 becomes row 2, column 1.
    /// </summary>
    private static Point CellNumberToPoint(int number)
    {
        var row = Math.DivRem(number, DaysInWeek, out var column);
        return new Point(column, row);
    }

    private void SetContent()
    {
        // Hidden while the cells are built, then shown according to Enabled at the end.
        IsVisible = false;
        var performanceSensor = GetPerformanceSensor();
        performanceSensor?.RecordStep("Calendar setting content start");

        for (var counter = 0; counter < ContentLength; counter++)
        {
            var cell = new CalendarCell(counter);

            var tapGestureRecognizer = new TapGestureRecognizer();

            tapGestureRecognizer.Tapped += (s, _) =>
            {
                // The day is read back from the label text, so cells whose text does not parse as
                // a number raise no event.
                if (s is CalendarCell cell && int.TryParse(cell.DayNumberLabel.Text, out var dayNumber))
                {
                    _subjectOfDateTapped.OnNext(dayNumber);
                }
            };
            cell.GestureRecognizers.Add(tapGestureRecognizer);

            var point = CellNumberToPoint(counter);
            _cells.Add(cell);
            MainCalendarGrid.Add(cell, point.X, point.Y);
        }

        performanceSensor?.RecordStep("Calendar setting content end");

        // First fill uses whatever MonthDate holds at construction; it does nothing unless Enabled
        // is already true.
        ChangeMonth(MonthDate, true);
        IsVisible = Enabled;
    }

    private void ResetContent(DateOnly month)
    {
        var firstFate = new DateOnly(month.Year, month.Month, 1);
        // Adding 7 keeps the value non-negative. A month starting on Wednesday (3) with a
        // Monday-first culture (1) gives (7+3-1)%7 = 2 blank leading cells, and Sunday (0) gives
        // 6.
        _firstCellOffset = (7 + (int)firstFate.DayOfWeek - _firstDayShift) % 7;
        _daysInCurrentMonth = System.DateTime.DaysInMonth(month.Year, month.Month);
        var currentDate = DateOnly.FromDateTime(_dateTimeProvider.GetCurrent().Date);

        var counter = 0;
        for (var i = 0; i < _firstCellOffset; i++)
        {
            _cells[counter].DayNumber = null;
            counter++;
        }

        for (var i = 0; i < _daysInCurrentMonth; i++)
        {
            // Days after today's date are marked unavailable; only whole dates are compared.
            _cells[counter].Available = new DateOnly(month.Year, month.Month, i + 1) <= currentDate;
            _cells[counter].DayNumber = i + 1;

            counter++;
        }

        // ReSharper disable once ForCanBeConvertedToForeach
        for (var i = counter; i < Cells.Count; i++)
        {
            _cells[i].DayNumber = null;
        }
    }

    private void ChangeMonth(DateOnly month, bool animate = true)
    {
        if (!Enabled)
            return;

        // Property callbacks can reach this before SetContent has added all 42 cells, and the
        // indexing below needs every one of them.
        if (_cells.Count < ContentLength)
            return;

        // The refill runs later on the UI thread, so this method returns before the cells change.
        Scheduler.ScheduleAsync(RxApp.MainThreadScheduler, async (_, _) =>
        {
            if (animate && EnableOnMonthChangeAnimation)
            {
                await MainCalendarGrid.FadeTo(0, FadeDuration);
            }

            this.IsVisible = false;

            var performanceSensor = GetPerformanceSensor();
            performanceSensor?.RecordStep("Calendar changing month start");

            // ResetContent must come before SetLastRow, which uses the offset and day count it
            // stores.
            ResetContent(month);
            SetLastRow();

            this.IsVisible = Enabled;
            performanceSensor?.RecordStep("Calendar changing month end");

            if (animate && EnableOnMonthChangeAnimation)
            {
                await MainCalendarGrid.FadeTo(1, FadeDuration);
            }
        });
    }

    private static void OnEnabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Calendar calendar && newValue is bool enabled)
        {
            calendar.OnEnabledChanged(enabled);
        }
    }

    private void OnEnabledChanged(bool enabled)
    {
        // ChangeMonth returns at once while disabled, so switching Enabled to true is what
        // repaints the current MonthDate, without animation.
        ChangeMonth(MonthDate, false);
        this.IsVisible = enabled;
    }

    private void SetLastRow()
    {
        // Adding 0.99 rounds up: an offset of 2 plus 31 days is 33/7 = 4.71, which gives 5 rows,
        // while exactly 35 cells gives 5.99, which truncates to 5.
        int lastRow = (int)((_firstCellOffset + _daysInCurrentMonth) / 7.0 + 0.99);
        if (lastRow == 0 || MainCalendarGrid.RowDefinitions.Count == 0) return;

        // Row 0 is always among the used rows here, so its height serves as the height for every
        // visible row.
        var rowHeight = MainCalendarGrid.RowDefinitions[0].Height;
        for (int i = 0; i < MainCalendarGrid.RowDefinitions.Count; i++)
        {
            var newRowHeight = i < lastRow ? rowHeight : new GridLength(0);

            // Only rows whose height actually changes have their seven cells' visibility updated.
            if (MainCalendarGrid.RowDefinitions[i].Height.Value != newRowHeight.Value)
            {
                MainCalendarGrid.RowDefinitions[i].Height = i < lastRow ? rowHeight : new GridLength(0);

                for (var j = 7 * i; j < 7 * i + DaysInWeek; j++) //there are 7 days in a week
                {
                    _cells[j].IsVisible = newRowHeight.Value > 0;
                }
            }
        }
    }

    private static void OnFixCellRatioChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Calendar calendar)
        {
            calendar.MainCalendarGrid.FixCellRatio = calendar.FixedCellRatio;
        }
    }

    private static void OnMonthDateChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Calendar calendar && newValue is DateOnly newDate && oldValue is DateOnly oldDate)
        {
            // A default date or a change of day within the same month does not trigger a refill.
            var changeMonth = newDate != default && ((oldDate.Month != newDate.Month || oldDate.Year != newDate.Year));

            if (changeMonth)
            {
                calendar.ChangeMonth(newDate);
            }
        }
    }

    private static void IsDaysOfWeekVisibleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Calendar calendar)
        {
            calendar.DayNamesGrid.IsVisible = calendar.IsDaysOfTheWeekHeaderVisible;
        }
    }

    private IPerformanceSensor? GetPerformanceSensor()
    {
        IPerformanceSensor? performanceSensor = null;

        if (BindingContext is ISharedPerformanceSensor sharedPerformanceSensor)
        {
            // A sensor exists only when the binding context implements ISharedPerformanceSensor;
            // otherwise null is returned and callers skip recording.
            performanceSensor = _performanceMeasurementService.StartOrContinueMeasurement(sharedPerformanceSensor.SensorName, sharedPerformanceSensor.SensorId);
        }

        return performanceSensor;
    }
}
