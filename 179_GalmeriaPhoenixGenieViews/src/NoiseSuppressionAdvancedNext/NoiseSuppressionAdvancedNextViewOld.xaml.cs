/*
 * Code-behind for a second PhoenixTool-based WPF view; its constructor only builds the element
 * tree declared in the matching XAML.
 */
namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvancedNext;

using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.GenieViews.Resources;

public partial class NoiseSuppressionAdvancedNextViewOld : PhoenixTool
{
    public NoiseSuppressionAdvancedNextViewOld()
    {
        InitializeComponent();
    }
}
