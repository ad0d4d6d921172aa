/*
 * Top bar view code-behind; the constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TopBar
{
    public partial class TopBarView : PhoenixViewBase
    {
        public TopBarView()
        {
            InitializeComponent();
        }
    }
}
