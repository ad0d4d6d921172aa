/*
 * Code-behind for another TabPanelViewBase view whose only work is loading its XAML-defined
 * content.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.AudioClipRingtones
{
    public partial class AudioClipRingtonesView : TabPanelViewBase
    {
        public AudioClipRingtonesView()
        {
            InitializeComponent();
        }
    }
}
