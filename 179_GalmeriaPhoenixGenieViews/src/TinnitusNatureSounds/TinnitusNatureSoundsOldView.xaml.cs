/*
 * Code-behind whose constructor only calls InitializeComponent, building the view declared in its
 * paired XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusNatureSounds
{
    public partial class TinnitusNatureSoundsOldView : TabPanelViewBase
    {
        public TinnitusNatureSoundsOldView()
        {
            InitializeComponent();
        }
    }
}
