/*
 * WPF code-behind whose constructor builds the view from its paired XAML markup.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    public partial class PushButtonsOldView
    {
        public PushButtonsOldView()
        {
            this.InitializeComponent();
        }
    }
}
