/*
 * Exposes the base toggle converter as a XAML markup extension by returning itself, so it can be
 * used inline.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters
{
    public sealed class ToggledEventArgsToBoolConverter : ToggledEventArgsToBoolConverterBase, IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
