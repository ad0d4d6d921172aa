/*
 * WPF code-behind that builds this view's element tree from its paired XAML markup.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    public partial class PushButtonsTabView
    {
        public PushButtonsTabView()
        {
            this.InitializeComponent();
        }
    }
}
