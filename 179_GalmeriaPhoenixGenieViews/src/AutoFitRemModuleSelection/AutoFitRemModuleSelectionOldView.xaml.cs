/*
 * Code-behind for a PhoenixDialogBase dialog; construction just loads its XAML content.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitRemModuleSelection;

public partial class AutoFitRemModuleSelectionOldView : PhoenixDialogBase
{
    public AutoFitRemModuleSelectionOldView()
    {
        InitializeComponent();
    }
}
