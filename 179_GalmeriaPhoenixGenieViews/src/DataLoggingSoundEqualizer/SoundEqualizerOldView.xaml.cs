/*
 * WPF code-behind for a view whose content is defined entirely in its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSoundEqualizer
{
    /// <summary>
    /// Interaction logic for SoundEqualizerOldView.xaml
    /// </summary>
    public partial class SoundEqualizerOldView : TabPanelViewBase
    {
        #region Construction

        public SoundEqualizerOldView()
        {
            // Loads the markup; named XAML elements stay null until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
