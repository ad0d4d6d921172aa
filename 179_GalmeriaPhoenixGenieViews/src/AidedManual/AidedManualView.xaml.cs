/*
 * Creates a tab panel view; the constructor only calls InitializeComponent to load the
 * XAML-declared layout.
 */
using System.Windows;

namespace Galmeria.Phoenix.GenieViews.AidedManual
{
    public partial class AidedManualView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public AidedManualView()
        {
            InitializeComponent();
        }
    }
}
