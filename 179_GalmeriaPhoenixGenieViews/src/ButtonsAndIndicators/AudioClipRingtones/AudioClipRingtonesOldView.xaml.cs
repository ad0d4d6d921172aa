/*
 * Code-behind for a TabPanelViewBase view; it adds no logic of its own, so content comes from
 * XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.AudioClipRingtones
{
    public partial class AudioClipRingtonesOldView : TabPanelViewBase
    {
        public AudioClipRingtonesOldView()
        {
            InitializeComponent();
        }
    }
}
