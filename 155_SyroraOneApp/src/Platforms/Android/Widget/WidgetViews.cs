/*
 * Holds the collapsed and expanded notification layouts, which one build fills together.
 */
using Android.Widget;

namespace Syrora.OneApp.Platforms.Android.Widget;

public sealed record WidgetViews(
    RemoteViews CollapsedLayout,
    RemoteViews ExpandedLayout);
