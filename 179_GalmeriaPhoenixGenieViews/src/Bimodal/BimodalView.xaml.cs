/*
 * Code-behind for a PhoenixTool view; all of its content comes from the paired XAML markup.
 */
#region

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;

#endregion

namespace Galmeria.Phoenix.GenieViews.Bimodal;

/// <summary>
///     Interaction logic for BimodalView.xaml
/// </summary>
public partial class BimodalView : PhoenixTool
{
    public BimodalView()
    {
        InitializeComponent();
    }
}
