// Stand-in for CommunityToolkit.Maui (not served): the status bar style the app's pages set.
namespace CommunityToolkit.Maui.Core;

/// <summary>How the status bar's text and icons are drawn.</summary>
public enum StatusBarStyle
{
    Default,
    LightContent,
    DarkContent
}
