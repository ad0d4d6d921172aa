/*
 * Same tab panel pattern as the older view: the layout lives in XAML and this class adds no logic.
 */
using System.CodeDom.Compiler;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl
{
    /// <summary>
    /// Interaction logic for TinnitusVolumeControlView.xaml
    /// </summary>
    public partial class TinnitusVolumeControlView : TabPanelViewBase
    {
        public TinnitusVolumeControlView()
        {
            // Builds the controls from the paired XAML markup.
            InitializeComponent();
        }
    }
}
