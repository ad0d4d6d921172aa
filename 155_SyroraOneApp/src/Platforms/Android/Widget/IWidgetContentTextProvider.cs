/*
 * Maps a WidgetState to a content text string.
 */
using Syrora.OneApp.Platforms.Android.Widget.AppState;

namespace Syrora.OneApp.Platforms.Android.Widget;

public interface IWidgetContentTextProvider
{
    string GetContentText(WidgetState widgetState);
}
