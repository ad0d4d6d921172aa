/*
 * An Image that tints its icon through a tint behavior attached at construction, and forwards
 * every Color assigned to TintColor into that one behavior instance.
 */
using CommunityToolkit.Maui.Behaviors;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

[Open]
public partial class TintedImage : Image
{
    [BindableProperty(typeof(Color), OnPropertyChanged = nameof(OnTintColorChanged))]
    public static readonly BindableProperty TintColorProperty;

    /// <summary>
    /// A single instance is created per control and kept for its lifetime, so the change callback
    /// always updates the behavior that was attached.
    /// </summary>
    private IconTintColorBehavior TintBehavior { get; } = new() { TintColor = new Color(0, 0, 0, 0) };

    public TintedImage()
    {
        Behaviors.Add(TintBehavior);
    }

    static void OnTintColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-Color value is ignored, so the behavior keeps its previous tint.
        if (bindable is TintedImage mytintedImage && newValue is Color newtintColor)
        {
            mytintedImage.TintBehavior.TintColor = newtintColor;
        }
    }
}
