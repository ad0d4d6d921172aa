using System.Windows;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Interaction logic for FittingGraphViewOld.xaml
/// </summary>
public partial class FittingGraphViewOld : PhoenixViewBase
{
    /// <summary>
    /// Holds no logic; graph and legend come entirely from the XAML.
    /// </summary>
    public FittingGraphViewOld()
    {
        // Must run first, or the named Graph and Legend fields stay null.
        InitializeComponent();
    }
}
