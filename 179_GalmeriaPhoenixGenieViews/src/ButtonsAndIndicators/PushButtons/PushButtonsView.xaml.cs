/*
 * WPF code-behind whose only job is loading this tab's XAML-defined layout.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    public partial class PushButtonsView : TabPanelViewBase
    {
        public PushButtonsView()
        {
            // Without this call the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
