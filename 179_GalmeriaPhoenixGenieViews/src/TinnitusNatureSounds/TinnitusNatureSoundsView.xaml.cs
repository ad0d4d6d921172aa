/*
 * Code-behind deriving from TabPanelViewBase; construction adds nothing beyond loading the markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusNatureSounds
{
    /// <summary>
    ///     Interaction logic for TinnitusNatureSoundsView.xaml
    /// </summary>
    public partial class TinnitusNatureSoundsView : TabPanelViewBase
    {
        public TinnitusNatureSoundsView()
        {
            // Must run first, since named XAML element fields stay null until it completes.
            InitializeComponent();
        }
    }
}
