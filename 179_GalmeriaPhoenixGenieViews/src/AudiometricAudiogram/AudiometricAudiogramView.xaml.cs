namespace Galmeria.Phoenix.GenieViews.AudiometricAudiogram
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    ///     Interaction logic for AudiometricAudiogramView.xaml
    /// </summary>
    public partial class AudiometricAudiogramView : PhoenixTool
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AudiometricAudiogramView" /> class.
        /// </summary>
        public AudiometricAudiogramView()
        {
            // Builds the element tree declared in the XAML; named elements and bindings from
            // markup are unavailable until this call returns.
            this.InitializeComponent();
        }
    }
}
