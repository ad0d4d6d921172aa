/*
 * PhoenixDialogBase dialog whose constructor does nothing but build its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitRemModuleSelection;

public partial class AutoFitRemModuleSelectionView : PhoenixDialogBase
{
    public AutoFitRemModuleSelectionView()
    {
        InitializeComponent();
    }
}
