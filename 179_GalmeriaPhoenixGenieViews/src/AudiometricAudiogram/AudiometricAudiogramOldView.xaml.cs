/*
 * Code-behind for a XAML view deriving from PhoenixTool, whose constructor just loads its markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudiometricAudiogram
{
    public partial class AudiometricAudiogramOldView : PhoenixTool
    {
        public AudiometricAudiogramOldView()
        {
            InitializeComponent();
        }
    }
}
