/*
 * Code-behind for the older enlarged-graph dialog; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.EnlargedGraph
{
    /// <summary>
    /// Interaction logic for EnlargedGraphOldView.xaml
    /// </summary>
    public partial class EnlargedGraphOldView : PhoenixDialogBase
    {
        public EnlargedGraphOldView()
        {
            InitializeComponent();
        }
    }
}
