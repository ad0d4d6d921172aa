using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

namespace Syrora.OneApp.Module.RemoteControl.UI.Toolbox;

public partial class ToolboxMoreBottomSheet : OneAppBottomSheetPopup
{
    /// <summary>
    /// The view model goes to the base popup; the XAML binds against ToolboxMoreViewModel.
    /// </summary>
    public ToolboxMoreBottomSheet(ToolboxMoreViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }

#pragma warning disable SA1202
    protected override void OnAppearingAnimationBegin()
#pragma warning restore SA1202
    {
        // Workaround for MoreButtonBehavior to trigger our measurement now that ToolboxItems is populated.
        // Setting SoundControl.ToolboxItems doesn't trigger ToolboxMoreBottomSheet.OnPropertyChanged (OneAppBasePopup),
        // so MoreButtonBehavior.SetItemsPerPage not triggered when ToolboxItems is really populated.
        InvalidateMeasure();
        // Invalidation comes before the base call so the layout is flagged for re-measurement by
        // the time the appearing animation begins.
        base.OnAppearingAnimationBegin();
    }
}
