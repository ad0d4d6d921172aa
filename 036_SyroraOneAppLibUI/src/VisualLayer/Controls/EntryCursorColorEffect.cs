/*
 * Defines an attached CursorColor property for entries and adds or removes this routing effect as
 * the value changes, with the default, transparent, meaning no custom cursor color.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
// ReSharper disable MemberCanBePrivate.Global

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class EntryCursorColorEffect : RoutingEffect
{
    private static readonly Color _cursorColorDefault = KnownColor.Transparent;
    [Bindables.Maui.AttachedProperty(
        typeof(Color),
        DefaultValueField = nameof(_cursorColorDefault),
        OnPropertyChanged= nameof(OnCursorColorChanged))]
    public static readonly BindableProperty CursorColorProperty;

    private static void OnCursorColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Entry entry || newValue is not Color cursorColor)
        {
            return;
        }

        Effect? effect = entry.Effects.FirstOrDefault(e => e is EntryCursorColorEffect);

        // The effect is added only when none is attached, so repeated changes never stack effects;
        // later colors reach the attached platform effect through its property-change handler.
        // Non-Entry targets are ignored.
        if (cursorColor.Equals(KnownColor.Transparent) == false && effect is null)
        {
            entry.Effects.Add(new EntryCursorColorEffect());
            return;
        }

        if (cursorColor.Equals(KnownColor.Transparent) && effect is not null)
        {
            entry.Effects.Remove(effect);
        }
    }
}
