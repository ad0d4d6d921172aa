/*
 * Code-behind for AudioPlayerOldView, a PhoenixViewBase whose constructor only loads its XAML
 * markup.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudioPlayer
{
    /// <summary>
    /// Interaction logic for AudioPlayerViewOld.xaml
    /// </summary>
    public partial class AudioPlayerOldView : PhoenixViewBase
    {
        public AudioPlayerOldView()
        {
            // Any code added to this constructor must come after this call, because named elements
            // exist only once it has run.
            InitializeComponent();
        }
    }
}
