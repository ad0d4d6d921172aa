/*
 * Shows either a day view or a longer-period view in the page's date-range area, following the
 * view model's DateRangeType; the day view is set first, then each property change swaps in one of
 * the two held views.
 */
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using ReactiveUI;
using System.Reactive.Linq;



namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime;

public partial class WearingTimeView : OneAppContentPage
{
    private readonly WearingTimeDayView _dayView = new WearingTimeDayView();
    private readonly Lazy<WearingTimeLongPeriodView> _longPeriodView = new Lazy<WearingTimeLongPeriodView>(new WearingTimeLongPeriodView());


    public WearingTimeView(WearingTimeViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();

        DateRangeContent.Content = _dayView;

        // WhenAnyValue also emits the current value when subscribed, so the content is picked once
        // here too.
        viewModel.WhenAnyValue(vm => vm.DateRangeType).Do(SwitchContent).Subscribe();
    }

    private void SwitchContent(DateRangeType dateRangeType)
    {
        // Every value other than Day shows the long-period view.
        DateRangeContent.Content = dateRangeType == DateRangeType.Day ? _dayView : _longPeriodView.Value;
    }
}
