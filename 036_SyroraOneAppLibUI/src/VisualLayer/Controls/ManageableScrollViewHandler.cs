/*
 * Builds the Android view behind ManageableScrollView and keeps its ScrollEnabled field in step
 * with IsScrollEnabled. The handler's mapper chains to ScrollViewHandler.Mapper, so every base
 * mapping still runs alongside the Content and IsScrollEnabled entries. AndroidScrollView does the
 * blocking itself: while disabled it never intercepts a child's touches and reports down events as
 * unhandled, so Android hands the rest of that gesture elsewhere and no scroll starts.
 */
using System;
using Microsoft.Maui.Handlers;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using Android.Views;
using Android.Util;
using AndroidX.Core.Widget;
using _Microsoft.Android.Resource.Designer;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed class ManageableScrollViewHandler : ScrollViewHandler
{
    /// <summary>
    /// Content is mapped again on top of the default mapper that this mapper chains to.
    /// </summary>
    private static readonly PropertyMapper<ManageableScrollView, ManageableScrollViewHandler> PropertyMapper = new PropertyMapper<ManageableScrollView, ManageableScrollViewHandler>(ScrollViewHandler.Mapper)
    {
        [nameof(ScrollView.Content)] = MapContent,
        [nameof(ManageableScrollView.IsScrollEnabled)] = MapScrollEnabled
    };
    
    /// <summary>
    /// Acts only when the platform view is an AndroidScrollView, which is what CreatePlatformView
    /// builds; any other platform view leaves the value unused.
    /// </summary>
    public static void MapScrollEnabled(ManageableScrollViewHandler handler, ManageableScrollView view)
    {
        if (handler.PlatformView is AndroidScrollView androidScrollView)
        {
            androidScrollView.ScrollEnabled = view.IsScrollEnabled;
        }
    }

    /// <summary>
    /// The theme wrapper and the scrollViewStyle default attribute make the native view take its
    /// look from those resources; FillViewport stretches short content to the viewport and
    /// ClipToOutline clips drawing to the view's outline.
    /// </summary>
    protected override MauiScrollView CreatePlatformView()
    {
        if (MauiContext is null)
        {
            throw new InvalidOperationException($"{nameof(MauiContext)} should not be null");
        }

        var themeWrapper = new ContextThemeWrapper(
            MauiContext.Context,
            Resource.Style.scrollViewTheme);

        return new AndroidScrollView(
            themeWrapper,
            null,
            Resource.Attribute.scrollViewStyle)
        {
            FillViewport = true,
            ClipToOutline = true,
        };
    }

    /// <summary>
    /// Passing the chained mapper is what makes both the base ScrollView mappings and the extra
    /// entries apply.
    /// </summary>
    public ManageableScrollViewHandler() : base(PropertyMapper)
    {
    }
}

public sealed class AndroidScrollView : MauiScrollView
{
    /// <summary>
    /// A plain field, so a change only affects touch events that arrive after it is set.
    /// </summary>
    public bool ScrollEnabled = true;

    public AndroidScrollView(Android.Content.Context context) : base(context)
    {
    }

    public AndroidScrollView(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    public override bool OnTouchEvent(MotionEvent ev)
    {
        // When disabled, a down event returns false without reaching the base class; every other
        // action, and a null event, still goes to the base.
        return ev?.Action == MotionEventActions.Down
            ? ScrollEnabled && base.OnTouchEvent(ev)
            : base.OnTouchEvent(ev);
    }

    public override bool OnInterceptTouchEvent(MotionEvent ev)
    {
        // Returning false while disabled leaves touches with the children instead of letting the
        // scroller take them over.
        return ScrollEnabled && base.OnInterceptTouchEvent(ev);
    }
}
