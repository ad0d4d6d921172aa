/*
 * Shows a localized hours-and-minutes text in TimeLabel. It updates whenever the bindable Time
 * property changes to a loaded precise numeric result.
 */
using System.CodeDom.Compiler;
using Bindables.Maui;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Bindings;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using SkiaSharp.Extended.UI;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartAddons;

public partial class AverageTime : FlexLayout
{
    private readonly ILocalizer _localizer;
    [BindableProperty(
            typeof(LoadProperty<IResult>),
            OnPropertyChanged = nameof(OnTimePropertyChanged))]
    public static readonly BindableProperty TimeProperty;

    /// <summary>
    /// Used when the control is created from XAML; it resolves the localizer from the current
    /// application's services.
    /// </summary>
    public AverageTime()
        : this(Application.Current.ResolveService<ILocalizer>())
    {
    }

    internal AverageTime(ILocalizer localizer)
    {
        _localizer = localizer;
        InitializeComponent();
    }

    private static void OnTimePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Unloaded values and other result types return early, leaving the label showing its
        // previous text.
        if (bindable is not AverageTime control || control.Time is not LoadedProperty<IResult> loadedTime || loadedTime.Value is not PreciseResult<UnsignedDouble> totalDays)
        {
            return;
        }

        // The value is read as hours, so 1.5 becomes a TimeSpan of 1 hour 30 minutes before
        // localized formatting.
        var time = TimeSpan.FromHours(totalDays.Value)
                           .HumanizeHoursAndMinutes(control._localizer);

        control.TimeLabel.Text = time;
    }
}
