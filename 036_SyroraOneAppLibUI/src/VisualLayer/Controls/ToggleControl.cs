using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// The app's on/off toggle: a switch that raises Toggled when IsToggled changes.
/// </summary>
public class ToggleControl : Switch
{
}
