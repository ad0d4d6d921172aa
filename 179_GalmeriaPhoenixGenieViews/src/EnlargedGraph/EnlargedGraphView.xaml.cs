using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.EnlargedGraph;

/// <summary>
/// Displays an enlargement of FittingGraph in a dialog.
/// </summary>
public partial class EnlargedGraphView : PhoenixDialogBase
{
    /// <summary>
    /// InitializeComponent loads the XAML, which names this dialog "EnlargedGraph".
    /// </summary>
    public EnlargedGraphView()
    {
        InitializeComponent();
    }
}
