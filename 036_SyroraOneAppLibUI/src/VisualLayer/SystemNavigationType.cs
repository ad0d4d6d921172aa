/*
 * How the device offers system navigation: hardware buttons, an on-screen bar, or gestures.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer;

public enum SystemNavigationType
{
    PhysicalButtons,
    NavigationBar,
    GestureNavigation
}
