/*
 * WPF code-behind for a view deriving from PhoenixTool, whose constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Acoustics
{
    /// <summary>
    /// Interaction logic for AcousticsOldView.xaml
    /// </summary>
    public partial class AcousticsOldView : PhoenixTool
    {
        public AcousticsOldView()
        {
            // Builds the controls declared in the paired XAML, so the view shows nothing without
            // this call.
            InitializeComponent();
        }
    }
}
