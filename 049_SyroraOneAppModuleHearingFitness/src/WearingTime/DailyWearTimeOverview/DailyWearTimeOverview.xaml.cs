/*
 * Three bindable properties (value, goal and the two-way presentation toggle) share one change
 * handler that recomputes the time label and ring fill, while the date has its own handler for the
 * date label.
 */
using System;
using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Bindings;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DailyWearTimeOverview;

/// <summary>
/// The day's wear time against the daily goal: the activity ring filled by the share of the goal reached, the worn
/// time and the day shown. While the goal-achieved presentation is on and the goal is reached, the presentation is
/// played once and the toggle is turned off.
/// </summary>
public partial class DailyWearTimeOverview : VerticalStackLayout
{
    private readonly ILocalizer _localizer;

    [BindableProperty(typeof(LoadProperty<IResult>), OnPropertyChanged = nameof(OnOverviewPropertyChanged))]
    public static readonly BindableProperty ValueProperty;

    [BindableProperty(typeof(UnsignedDouble), OnPropertyChanged = nameof(OnOverviewPropertyChanged))]
    public static readonly BindableProperty GoalProperty;

    [BindableProperty(typeof(DateTimeOffset), OnPropertyChanged = nameof(OnDatePropertyChanged))]
    public static readonly BindableProperty DateProperty;

    [BindableProperty(typeof(bool), BindingMode = BindingMode.TwoWay, OnPropertyChanged = nameof(OnOverviewPropertyChanged))]
    public static readonly BindableProperty DailyGoalAchievedPresentationToggleProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty DrawingEndedCommandProperty;

    /// <summary>
    /// Lets the control be created without arguments by resolving the localizer from the running
    /// application's services.
    /// </summary>
    public DailyWearTimeOverview()
        : this(Application.Current.ResolveService<ILocalizer>())
    {
    }

    internal DailyWearTimeOverview(ILocalizer localizer)
    {
        _localizer = localizer;
        InitializeComponent();
    }

    private static void OnDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is DailyWearTimeOverview overview && newValue is DateTimeOffset date)
        {
            // The "D" format is the current culture's long date pattern.
            overview.DateLabel.Text = date.ToString("D");
        }
    }

    private static void OnOverviewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Nothing is updated until Value holds a loaded result, so while it is still loading, the
        // labels and ring keep their previous state.
        if (bindable is not DailyWearTimeOverview overview || overview.Value is not LoadedProperty<IResult> loaded)
        {
            return;
        }

        // A loaded result of any other type counts as zero hours.
        double hours = loaded.Value is Result<UnsignedDouble> result ? result.Value : 0;
        double goal = overview.Goal is { } definedGoal ? definedGoal : 0;

        overview.TimeLabel.Text = TimeSpan.FromHours(hours).HumanizeHoursAndMinutes(overview._localizer);
        // Worked example: 6 hours against a goal of 8 gives 75; 10 hours against 8 gives 125,
        // capped at 100; a goal of 0 gives 0 instead of dividing by zero.
        overview.Ring.Value = goal > 0 ? Math.Min(100, hours / goal * 100) : 0;

        // Setting the toggle to false runs this handler again, but the condition then fails, so it
        // stops. Because the binding is two-way, the false value also goes back to the source.
        if (overview.DailyGoalAchievedPresentationToggle && goal > 0 && hours >= goal)
        {
            overview.DailyGoalAchievedPresentationToggle = false;
        }
    }
}
