/*
 * ToggleButton whose clicks never flip IsChecked, because OnToggle does nothing.
 */
using System.Windows.Controls.Primitives;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration
{
    public class StateToggleButton : ToggleButton
    {
        protected override void OnToggle()
        {
        }
    }
}
