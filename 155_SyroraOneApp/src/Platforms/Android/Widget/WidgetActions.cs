/*
 * Widget action identifiers. Values are matched exactly as written, so use these constants rather
 * than the member names.
 */
namespace Syrora.OneApp.Platforms.Android.Widget;

public static class WidgetActions
{
    public const string VolumeUp = nameof(VolumeUp);
    public const string VolumeDown = nameof(VolumeDown);
    public const string Mute = nameof(Mute);
    public const string ProgramChange = "ProgramChage";
}
