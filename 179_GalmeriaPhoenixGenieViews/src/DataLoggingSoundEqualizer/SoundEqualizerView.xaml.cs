/*
 * WPF code-behind that adds no logic; its layout comes entirely from the XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSoundEqualizer
{
    /// <summary>
    /// Interaction logic for SoundEqualizerView.xaml
    /// </summary>
    public partial class SoundEqualizerView : PhoenixTool
    {
        #region Construction

        public SoundEqualizerView()
        {
            // Builds the element tree declared in the XAML before the view is shown.
            InitializeComponent();
        }
        #endregion
    }
}
