/*
 * A PhoenixTool-based WPF view whose only code builds the content declared in its markup.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvanced;

public partial class NoiseSuppressionAdvancedViewOld : PhoenixTool
{
    public NoiseSuppressionAdvancedViewOld()
    {
        // Builds the element tree declared in the XAML markup.
        InitializeComponent();
    }
}
