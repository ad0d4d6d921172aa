/*
 * WPF code-behind for a PhoenixTool view whose only logic is loading its paired XAML markup when
 * constructed.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvancedNext
{
    /// <summary>
    /// NoiseSuppressionAdvancedNextGen7ViewOld.xaml
    /// </summary>
    [ZENTATRAObsolete]
    public partial class NoiseSuppressionAdvancedNextGen7ViewOld : PhoenixTool
    {
        public NoiseSuppressionAdvancedNextGen7ViewOld()
        {
            // Builds the controls declared in the XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
