/*
 * Shows a muted-hearing-aids layout whose bindable properties come from the attributes below;
 * setting the uncompleted-side pair recomputes UpdateSide through its change callback.
 */
using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Microsoft.Maui.Controls;


namespace Syrora.OneApp.Lib.UI.SharedViews;

public sealed partial class HearingAidsMutedView : OneAppVerticalLayout
{
    public HearingAidsMutedView()
    {
        InitializeComponent();
    }
    
    [BindableProperty(typeof(Tuple<bool?, bool?>), OnPropertyChanged = nameof(OnUncompletedHisSidePropertyChanged))]
    public static readonly BindableProperty UncompletedHisSideProperty;
    
    [BindableProperty(typeof(System.Windows.Input.ICommand))]
    public static readonly BindableProperty CommandProperty;
    
    private static void OnUncompletedHisSidePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not HearingAidsMutedView view)
            return;
        
        // A null or differently typed value leaves UpdateSide unchanged.
        if(newValue is not Tuple<bool?, bool?> updateSide)
            return;

        // Maps the pair to one side: (true, false) gives Left, (false, true) gives Right; any
        // other pair, including (true, true) or one with a null element, gives Both.
        view.UpdateSide = updateSide switch
        {
            (true, false) => UncompletedUpdateSide.Left,
            (false, true) => UncompletedUpdateSide.Right,
            _ => UncompletedUpdateSide.Both
        };
    }
    
    [BindableProperty(typeof(UncompletedUpdateSide))]
    public static readonly BindableProperty UpdateSideProperty;
}
