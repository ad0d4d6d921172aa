/*
 * Switches the aid indicators between binaural and mono layout. The visual state is applied once
 * at construction and again on each IsBinaural change. When IsBinaural is true, HiIndicators and
 * RightHi go to "Normal", otherwise to the mono state.
 */
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;

namespace Syrora.OneApp.Module.Troubleshooting.UI.BottomSheet;

// The sheet's constructor and the named elements its generated InitializeComponent (ConnectivityBottomSheet.g.cs)
// creates; one aid is shown in the "Mono" visual state.
public sealed partial class ConnectivityBottomSheet : OneAppBottomSheetPopup
{
    private Grid HiIndicators;
    private Grid LeftHi;
    private Grid RightHi;

    public ConnectivityBottomSheet(ConnectivityBottomSheetViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
        viewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ConnectivityBottomSheetViewModel.IsBinaural))
            {
                ApplyVisualState(viewModel);
            }
        };
        // Needed because the handler above fires only on later changes, not for the value present
        // when the sheet is built.
        ApplyVisualState(viewModel);
    }

    private void ApplyVisualState(ConnectivityBottomSheetViewModel viewModel)
    {
        VisualStateManager.GoToState(HiIndicators, viewModel.IsBinaural ? "Normal" : ConnectivityBottomSheetVisualState.MonoVisualState);
        VisualStateManager.GoToState(RightHi, viewModel.IsBinaural ? "Normal" : ConnectivityBottomSheetVisualState.MonoVisualState);
    }
}
