/*
 * Creates a tab panel view whose constructor loads its XAML-declared layout through
 * InitializeComponent.
 */
using System.Windows;

namespace Galmeria.Phoenix.GenieViews.AidedManual
{
    public partial class AidedManualOldView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public AidedManualOldView()
        {
            InitializeComponent();
        }
    }
}
