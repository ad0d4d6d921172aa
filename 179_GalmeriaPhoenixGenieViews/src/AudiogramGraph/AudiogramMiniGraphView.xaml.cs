/*
 * Code-behind for a XAML view derived from PhoenixViewBase; its constructor loads the content
 * defined in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudiogramGraph
{
    /// <summary>
    /// Interaction logic for AudiogramMiniGraphView.xaml
    /// </summary>
    public partial class AudiogramMiniGraphView : PhoenixViewBase
    {
        public AudiogramMiniGraphView()
        {
            // Builds the elements declared in the XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
