/*
 * Tab panel view whose content is defined entirely in its XAML markup, with no behaviour beyond
 * the base class.
 */
using System.CodeDom.Compiler;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl
{
    /// <summary>
    /// Interaction logic for TinnitusVolumeControlOldView.xaml
    /// </summary>
    public partial class TinnitusVolumeControlOldView : TabPanelViewBase
    {
        public TinnitusVolumeControlOldView()
        {
            // Loads the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
