/*
 * Builds WidgetViews from a WidgetState.
 */
using Syrora.OneApp.Platforms.Android.Widget.AppState;

namespace Syrora.OneApp.Platforms.Android.Widget;

public interface IWidgetRemoteViewBuilder
{
    WidgetViews BuildRemoteViews(WidgetState widgetState);
}
