/*
 * Declares a PhoenixViewBase view whose only code builds its XAML-defined content when
 * constructed.
 */
namespace Galmeria.Phoenix.GenieViews.AudioPlayer
{
    using System.Windows.Controls;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for AudioPlayerView.xaml
    /// </summary>
    public partial class AudioPlayerView : PhoenixViewBase
    {
        public AudioPlayerView()
        {
            // Loads the paired XAML markup; without this call the view would show nothing.
            this.InitializeComponent();
        }
    }
}
