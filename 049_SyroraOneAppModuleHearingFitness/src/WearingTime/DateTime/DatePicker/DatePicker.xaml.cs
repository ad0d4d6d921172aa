/*
 * Shows a vertically scrolling month calendar that seems endless by reusing four MonthView
 * instances in an AbsoluteLayout inside Scroller, treated as a ring around a focused index.
 * Scrolling changes the focused month, rewrites the dates of its neighbours and stacks them above
 * and below it. When the scroll nears an edge, the view snaps back to a start point so scrolling
 * can go on. Taps on any month feed the two-way Date property, and setting Date jumps the ring to
 * that month and syncs YearPicker. Scroll, size and year handlers are wired only after the first
 * non-default Date arrives.
 */
using Bindables.Maui;
using CommunityToolkit.Maui.Core;
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.TimePeriodPicker;
using ReactiveUI;
using System.Collections.Immutable;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.DatePicker;

public sealed partial class DatePicker : IDisposable
{
    private const double _contentSpacing = 15;
    /// <summary>
    /// Number of reused month views; the ring arithmetic in RecalculateDates, FitElements and
    /// OnScrolled assumes exactly four: one before the focused month, the focused month and two
    /// after.
    /// </summary>
    private const int _monthsBuffor = 4;
    /// <summary>
    /// Distance in pixels from the top or bottom of the content at which OnScrolled snaps the view
    /// back to _startPoint.
    /// </summary>
    private const double _resetMargin = 400;
    /// <summary>
    /// Subtracted from the scroll offset in SetDate when the selected day falls in days 1 to 6.
    /// </summary>
    private const double _firstWeekExtraOffset = 50;

    private readonly AbsoluteLayout _contentLayout;
    private readonly MonthView[] _months = new MonthView[_monthsBuffor];
    private readonly MarkersDrawer _markersDrawer;

    private IDisposable? _dateTapped;
    /// <summary>
    /// Index into _months of the month the view is centred on; it starts at (4 - 1) / 2 = 1, so
    /// index 0 holds the previous month and indexes 2 and 3 hold the next two.
    /// </summary>
    private int _focusedMonthIndex = (_monthsBuffor - 1) / 2;
    private bool _dateSet;
    /// <summary>
    /// Default for MaxDate; with DateOnly.MaxValue no tapped date is filtered out.
    /// </summary>
    private static DateOnly _maxDate = DateOnly.MaxValue;
    private IDisposable? _resetView;
    private IDisposable? _initializeOnLoaded;
    /// <summary>
    /// Vertical position where the focused month is placed on reset; it is half the layout's
    /// requested height until IniatializeOnLoaded replaces it with half the measured height.
    /// </summary>
    private double _startPoint;

    /// <summary>
    /// Changes go through OnDatePropertyChanged, which repositions the calendar.
    /// </summary>
    [BindableProperty(typeof(DateOnly), BindingMode = BindingMode.TwoWay, OnPropertyChanged = nameof(OnDatePropertyChanged))]
    public static readonly BindableProperty DateProperty;

    [BindableProperty(typeof(DateOnly), DefaultValueField = nameof(_maxDate))]
    public static readonly BindableProperty MaxDateProperty;

    public DatePicker()
    {
        InitializeComponent();
        // Collects each month's DateTapped stream so they can be merged into one subscription
        // below.
        List<IObservable<DateOnly>> tappedObservable = [];

        FixTransparentGradients();

        _contentLayout = (AbsoluteLayout)Scroller.Content;
        CreateMonthViews(tappedObservable);
        _startPoint = _contentLayout.HeightRequest / 2;
        _markersDrawer = new(_months, _contentLayout, DayMarker, WeekMarker, SupportingWeekMarker, CultureInfo.CurrentCulture);

        // Unloading releases the tap, reset and load subscriptions.
        Unloaded += (_, _) => Dispose();
        // Taps after MaxDate are dropped; the rest are written to Date on the main thread, which
        // in turn runs SetDate.
        _dateTapped = tappedObservable.Merge().Where(x => x <= MaxDate)
                                               .ObserveOn(RxApp.MainThreadScheduler)
                                               .Subscribe(date => Date = date);
    }

    public void Dispose()
    {
        _dateTapped?.Dispose();
        _resetView?.Dispose();
        _initializeOnLoaded?.Dispose();
    }

    private static void OnDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // The default DateOnly is ignored, so an unset binding does not move the calendar.
        if (bindable is DatePicker control && newValue is DateOnly value && value != default)
        {
            control.SetDate();
        }
    }

    /// <summary>
    /// Sets the visual top to y whatever the layout's own Y is: with Y at 100 and y at 400,
    /// TranslationY becomes 300.
    /// </summary>
    private static void SetYPosition(VisualElement element, double y) => element.TranslationY = y - element.Y;

    /// <summary>
    /// Inverse of SetYPosition: returns the visual top after translation.
    /// </summary>
    private static double GetYPosition(VisualElement element) => element.Y + element.TranslationY;

    /// <summary>
    /// Modulo that stays non-negative for negative positions: (-1, 4) gives ((-1 % 4) + 4) % 4 = 3,
    /// so the ring wraps from index 0 to 3.
    /// </summary>
    private static int PositionToIndex(int pos, int length) => ((pos % length) + length) % length;

    /// <summary>
    /// Runs only once the control has a width; otherwise it completes at once.
    /// </summary>
    private Task IniatializeOnLoaded()
    {
        if (Width > 0)
        {
            // The scroll handler is detached around the programmatic jump to the middle, so the
            // jump does not trigger OnScrolled's reset or focus change, and is then reattached;
            // the markers are redrawn on the main thread afterwards.
            return Observable.Return(_contentLayout.Height / 2)
                             .ObserveOn(RxApp.TaskpoolScheduler)
                             .Do(halfHeight => _startPoint = halfHeight)
                             .Do(_ => Scroller.Scrolled -= ScrollerOnScrolled)
                             .DoAsync(halfHeight => Scroller.ScrollToAsync(0, halfHeight, false))
                             .Do(_ => Scroller.Scrolled += ScrollerOnScrolled)
                             .ObserveOn(RxApp.MainThreadScheduler)
                             .Do(_ => _markersDrawer.Refresh(Date))
                             .ToTask();
        }

        return Task.CompletedTask;
    }

    private void ScrollerOnScrolled(object? sender, ScrolledEventArgs e) => OnScrolled(e.ScrollY);

    /// <summary>
    /// Each month fills the layout width proportionally with auto height (-1) at 0,0; its real
    /// vertical placement comes from TranslationY in FitElements.
    /// </summary>
    private void CreateMonthViews(List<IObservable<DateOnly>> tappedObservable)
    {
        for (var i = 0; i < _monthsBuffor; i++)
        {
            var month = new MonthView();
            tappedObservable.Add(month.DateTapped);
            _contentLayout.Add(month);
            _contentLayout.SetLayoutBounds(month, new Rect(0, 0, 1, -1));
            _contentLayout.SetLayoutFlags(month, AbsoluteLayoutFlags.WidthProportional);
            _months[i] = month;
        }
    }

    private void OnScrolled(double scrollPosition)
    {
        // Before layout the height is 0 and the positions mean nothing.
        if (_contentLayout.Height <= 0)
        {
            return;
        }

        // Near the top the view snaps back to _startPoint, carrying the distance past the margin
        // as the offset so the visible content stays put; a scroll at 350 gives an offset of -50.
        if (scrollPosition < _resetMargin)
        {
            double offset = scrollPosition - _resetMargin;
            ResetView(offset);
            return;
        }

        // The bottom check applies only when the scroller is taller than 10000.
        if (scrollPosition > _contentLayout.Height - Scroller.Height - _resetMargin && Scroller.Height > 10000)
        {
            double offset = scrollPosition - (_contentLayout.Height - Scroller.Height - _resetMargin);
            ResetView(offset);
            return;
        }

        // Looks for the month whose translated span contains the scroll position.
        MonthView? month = Array.Find(_months, month => scrollPosition >= month.Y + month.TranslationY && scrollPosition < month.Y + month.TranslationY + month.Height);

        if (month is null)
        {
            // In a gap or outside all months, the top or bottom month by TranslationY is taken
            // when the position is above the first or below the last; positions between them leave
            // the focus unchanged.
            var positionedMonths = _months.OrderBy(x => x.TranslationY).ToArray();

            if (scrollPosition < positionedMonths[0].TranslationY)
            {
                month = positionedMonths[0];
            }
            else if (scrollPosition > positionedMonths[3].TranslationY)
            {
                month = positionedMonths[3];
            }
            else
            {
                return;
            }
        }

        if (month != GetFocusedMonth())
        {
            var previousFocusedMonth = GetFocusedMonth();
            _focusedMonthIndex = Array.IndexOf(_months, month);

            // YearPicker is updated only when scrolling crosses into another year.
            if (month.Date.Year != previousFocusedMonth.Date.Year)
            {
                YearPicker.SelectedDate = new DateTimeOffset(month.Date, TimeOnly.FromTimeSpan(TimeSpan.Zero), TimeSpan.Zero);
            }

            RecalculateDates();
            FitElements();
        }
    }

    private void RecalculateDates()
    {
        // Skips 0 because the focused month keeps its date; neighbours get -1, +1 and +2 months.
        // With the focus at index 1 on March, index 0 gets February, index 2 April and index 3
        // May.
        for (var i = -1; i <= 2; i++)
        {
            if (i != 0)
            {
                var position = PositionToIndex(_focusedMonthIndex + i, _monthsBuffor);
                _months[position].Date = GetFocusedMonth().Date.AddMonths(i);
            }
        }
    }

    private void SetDate()
    {
        var month = GetFocusedMonth();
        _markersDrawer.Refresh(Date);

        // No jump when Date lies in the focused month or the next one, since both are already
        // shown; the markers were refreshed above in either case.
        if ((Date.Month == month.Date.Month && Date.Year == month.Date.Year) || (Date.Month == month.Date.AddMonths(1).Month && Date.Year == month.Date.AddMonths(1).Year))
        {
            return;
        }

        // Moves the focused month to Date's year and month in place, without changing the focus
        // index.
        month.Date = month.Date.AddYears(Date.Year - month.Date.Year).AddMonths(Date.Month - month.Date.Month);
        RecalculateDates();

        // Integer division: days 1 to 6 give 0 and add the extra offset, while day 7 gives 1 and
        // adds none.
        double firstWeekOffset = (Date.Day / 7 == 0) ? _firstWeekExtraOffset : 0;
        // Keeps the scroll position relative to the focused month; it is computed before ResetView
        // moves that month.
        var offset = Scroller.ScrollY - month.TranslationY - firstWeekOffset;

        ResetView(offset);

        YearPicker.SelectedDate = new DateTimeOffset(Date, new TimeOnly(0, 0), TimeSpan.Zero);

        // The first non-default Date wires the handlers, and only once.
        if (!_dateSet)
        {
            InitializeAfterDateSet();
            _dateSet = true;
        }
    }

    private void InitializeAfterDateSet()
    {
        // These handlers stay attached; restacking on size changes keeps the spacing right once
        // the heights are known.
        _months.ForEach(m => m.SizeChanged += (_, _) => FitElements());
        YearPicker.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(TimePeriodPicker.TimePeriodPicker.Period))
            {
                ChangeYear(YearPicker.Period.Range.From.Year);
            }
        };

        // Removing the handler first avoids a double subscription if IniatializeOnLoaded already
        // attached it.
        Scroller.Scrolled -= ScrollerOnScrolled;
        Scroller.Scrolled += ScrollerOnScrolled;
    }

    private void ChangeYear(int? year)
    {
        var month = GetFocusedMonth();

        // A null year or the same year does nothing.
        if (year.HasValue && year != month.Date.Year)
        {
            month.Date = month.Date.AddYears(year.Value - month.Date.Year);
            var offset = Scroller.ScrollY - month.TranslationY;

            RecalculateDates();
            ResetView(offset);
        }
    }

    /// <summary>
    /// Places the focused month at _startPoint and scrolls to _startPoint + offset without
    /// animation; the scroll is issued directly and again through an observable, whose previous
    /// subscription is disposed first.
    /// </summary>
    private void ResetView(double offset = 0)
    {
        SetYPosition(GetFocusedMonth(), _startPoint);
        Scroller.ScrollToAsync(0, _startPoint + offset, false);
        _resetView?.Dispose();
        _resetView = Observable.FromAsync(_ => Scroller.ScrollToAsync(0, _startPoint + offset, false))
                               .Subscribe();
    }

    private void FitElements()
    {
        // Skipped until every month has been measured, since the stacking uses each height.
        if (Array.Exists(_months, month => month.Height <= 0))
        {
            return;
        }

        var focusedPos = _focusedMonthIndex;
        var focusedMonth = _months[focusedPos];
        var focusedMonthY = GetYPosition(focusedMonth);

        var previousPos = PositionToIndex(focusedPos - 1, _monthsBuffor);
        var previousMonth = _months[previousPos];
        // Months are stacked 15 apart: with the focused month at 400 and a height of 300, the next
        // month goes to 715, and the previous month goes above by its own height plus 15.
        var previousMonthY = focusedMonthY - previousMonth.Height - _contentSpacing;
        SetYPosition(previousMonth, previousMonthY);

        var nextPos = PositionToIndex(focusedPos + 1, _monthsBuffor);
        var nextMonth = _months[nextPos];
        var nextMonthY = focusedMonthY + focusedMonth.Height + _contentSpacing;
        SetYPosition(nextMonth, nextMonthY);

        var nextNextPos = PositionToIndex(focusedPos + 2, _monthsBuffor);
        var nextNextMonth = _months[nextNextPos];
        var nextNextMonthY = nextMonthY + nextMonth.Height + _contentSpacing;
        SetYPosition(nextNextMonth, nextNextMonthY);

        // On iOS the markers are redrawn after each restack.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            _markersDrawer.Refresh(Date);
        }
    }

    private MonthView GetFocusedMonth() => _months[_focusedMonthIndex];

    private void FixTransparentGradients()
    {
        // Fixes bug in MAUI when using half transparent gradient color -> gradient is brighter then should be
        var topGradientColor = ((LinearGradientBrush)BorderGradientTop.Background).GradientStops.SingleOrDefault(gradientStop => !gradientStop.Color.Equals(Colors.Transparent))?.Color;

        // Only the colour of the single opaque stop is used; SingleOrDefault throws if a brush has
        // more than one matching stop.
        if (topGradientColor is not null)
        {
            // The same RGB at alpha 0 replaces Colors.Transparent, so both fades end in the
            // gradient's own hue instead of the RGB of the transparent colour.
            var gradientColor = new Color(topGradientColor.Red, topGradientColor.Green, topGradientColor.Blue, 0);

            // Top border gradient
            var topTransparentStop = ((LinearGradientBrush)BorderGradientTop.Background).GradientStops.SingleOrDefault(gradientStop => gradientStop.Color.Equals(Colors.Transparent));
            if (topTransparentStop is not null)
            {
                topTransparentStop.Color = gradientColor;
            }

            // Bottom border gradient
            var bottomTransparentStop = ((LinearGradientBrush)BorderGradientBottom.Background).GradientStops.SingleOrDefault(gradientStop => gradientStop.Color.Equals(Colors.Transparent));
            if (bottomTransparentStop is not null)
            {
                bottomTransparentStop.Color = gradientColor;
            }
        }
    }

    /// <summary>
    /// Each size change of the layout reruns IniatializeOnLoaded, and the latest subscription is
    /// kept for Dispose.
    /// </summary>
    private void AbsoluteLayout_OnSizeChanged(object sender, EventArgs e) => _initializeOnLoaded = IniatializeOnLoaded().ToObservable()
                                                                                                                       .Subscribe();
}
