/*
 * Code-behind deriving from TabPanelViewBase; the constructor only loads the XAML-declared layout.
 */
namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    using Galmeria.Phoenix.CommonUI;

    public partial class PricePointChangerOldView : TabPanelViewBase
    {
        public PricePointChangerOldView()
        {
            InitializeComponent();
        }
    }
}
