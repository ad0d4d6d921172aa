/*
 * Code-behind for a WPF view deriving from PhoenixTool; its constructor only loads the paired XAML
 * layout.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps;
/// <summary>
/// Logique d'interaction pour AudibleIndicatorsView.xaml
/// </summary>
public partial class AudibleIndicatorsView : PhoenixTool
{
    public AudibleIndicatorsView()
    {
        // Builds the XAML-declared controls, so it must run before any named element is accessed.
        InitializeComponent();
    }
}
