/*
 * A grid control that exposes an image source, the image's tint color, label text and label style
 * as bindable properties, so one element can set or bind all four.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

using Bindables.Maui;

public sealed partial class ImageLabelPair : Grid
{
    [BindableProperty(typeof(Color))] public static readonly BindableProperty ImageTintColorProperty;
    [BindableProperty(typeof(ImageSource))] public static readonly BindableProperty ImageSourceProperty;
    [BindableProperty(typeof(string))] public static readonly BindableProperty LabelTextProperty;
    [BindableProperty(typeof(Style))] public static readonly BindableProperty LabelStyleProperty;

    public ImageLabelPair()
    {
        // Builds the control's declared child content; it runs in the constructor so the children
        // exist before any binding applies.
        InitializeComponent();
    }
}
