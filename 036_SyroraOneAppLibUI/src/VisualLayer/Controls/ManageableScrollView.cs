/*
 * A ScrollView with a bindable IsScrollEnabled flag, true by default, that its handler uses to
 * switch touch scrolling on and off.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ManageableScrollView : ScrollView
{
    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultIsScrollEnabled))]
    public static readonly BindableProperty IsScrollEnabledProperty;
    
    private static bool DefaultIsScrollEnabled = true;
}
