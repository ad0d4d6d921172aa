/*
 * WPF code-behind for a view based on PhoenixViewBase; its constructor builds the XAML-defined
 * visual tree.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.AudiogramGraph
{
    /// <summary>
    /// Interaction logic for AudiogramGraphView.xaml
    /// </summary>
    public partial class AudiogramGraphView : Galmeria.Phoenix.CommonUI.PhoenixViewBase
    {
        public AudiogramGraphView()
        {
            // Named XAML elements stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}
