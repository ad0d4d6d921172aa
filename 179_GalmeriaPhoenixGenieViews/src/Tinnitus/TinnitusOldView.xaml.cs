using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Tinnitus;

/// <summary>
/// Interaction logic for TinnitusOldView.xaml
/// </summary>
public partial class TinnitusOldView
{
    /// <summary>
    /// Builds the two-column layout with the right-ear graph first, left-ear graph second.
    /// </summary>
    public TinnitusOldView()
    {
        InitializeComponent();
    }
}
