/*
 * Code-behind for a WPF view derived from PhoenixTool, whose constructor only loads the layout
 * from its paired XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.GenieViews.Resources;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvancedNext;

public partial class NoiseSuppressionAdvancedNextView : PhoenixTool
{
    public NoiseSuppressionAdvancedNextView()
    {
        InitializeComponent();
    }
}
