using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
// using Phoenix.CoreContracts.Util;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGrids;

/// <summary>
///     Interaction logic for FittingGridsView.xaml
/// </summary>
public partial class FittingGridsView : PhoenixViewBase
{
    /// <summary>
    /// Layout comes from the XAML markup; this view adds no code-behind logic beyond loading it.
    /// </summary>
    public FittingGridsView()
    {
        // Builds the controls declared in the XAML; named elements are null until this runs.
        InitializeComponent();
    }
}
