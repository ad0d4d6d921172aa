/*
 * When form input is validated; Default and OnTextChange share one value, so validating on text
 * change is the default.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public enum OneAppUserFormValidationMode
{
    Default,
    OnTextChange = Default,
    OnFocusLose
}
