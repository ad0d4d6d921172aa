/*
 * Lets the user switch between column and linear charts by tapping; each tap handler writes its
 * choice into a two-way bindable property, so the bound source receives it.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartAddons;

public partial class ChartTypeControl : HorizontalStackLayout
{
    /// <summary>
    /// Two-way mode by default means a value set here flows back to the bound source.
    /// </summary>
    [BindableProperty(typeof(ChartType), BindingMode = BindingMode.TwoWay)]
    public static readonly BindableProperty ChartTypeProperty;
    
    public ChartTypeControl()
    {
        InitializeComponent();
    }

    private void OnColumnTap(object sender, TappedEventArgs e)
    {
        // The enum is fully qualified because the name ChartType here refers to the property, not
        // the enum type.
        ChartType = Core.WearingTime.Chart.ChartBase.ChartType.Column;
    }

    private void OnLinearTap(object sender, TappedEventArgs e)
    {
        ChartType = Core.WearingTime.Chart.ChartBase.ChartType.Linear;
    }
}
