/*
 * Visual state group and state names for tab items, with normal and selected states and a pressed
 * variant of each; the plain Pressed name is private to this class.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public static class TabItemVisualStates
{
    public const string GroupName = "TabItemVisualStates";
    public const string NormalState = "Normal";
    public const string SelectedState = "Selected";
    public const string PressedSelectedState = "PressedSelected";
    public const string PressedNormalState = "PressedNormal";
    private const string PressedState = "Pressed";
}
