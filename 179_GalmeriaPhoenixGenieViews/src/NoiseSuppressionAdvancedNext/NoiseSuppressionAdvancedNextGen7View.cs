/*
 * A PhoenixTool-based WPF view whose only code is a constructor that builds the content declared
 * in its XAML markup.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieCustomControls;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvancedNext;

public partial class NoiseSuppressionAdvancedNextGen7View : PhoenixTool
{
    public NoiseSuppressionAdvancedNextGen7View()
    {
        // Skipping this call leaves the view without its declared elements.
        InitializeComponent();
    }
}
