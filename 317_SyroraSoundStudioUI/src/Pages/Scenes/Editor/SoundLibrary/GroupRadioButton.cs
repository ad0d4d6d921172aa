/*
 * Radio button that toggles on click, so a checked one can be unchecked; null stays null.
 */
namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary
{
    public class GroupRadioButton : System.Windows.Controls.RadioButton
    {
        protected override void OnToggle()
        {
            SetCurrentValue(IsCheckedProperty, IsChecked == null ? (bool?) null : !(bool) IsChecked);
        }
    }
}
