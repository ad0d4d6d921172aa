/*
 * Code-behind for the audiogram selector view; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudiogramSelector
{
    /// <summary>
    /// Interaction logic for AudiogramSelectorView.xaml
    /// </summary>
    public partial class AudiogramSelectorView : PhoenixViewBase
    {
        public AudiogramSelectorView()
        {
            InitializeComponent();
        }
    }
}
