/*
 * A ToggleButton whose click leaves IsChecked unchanged, so only code or bindings set its state.
 */
namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    using System.Windows.Controls.Primitives;

    public class StateToggleButton : ToggleButton
    {
        protected override void OnToggle()
        {
        }
    }
}
