/*
 * Dialog class with no logic beyond building its XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitError;

public partial class AutoFitErrorView : PhoenixDialogBase
{
    public AutoFitErrorView()
    {
        InitializeComponent();
    }
}
