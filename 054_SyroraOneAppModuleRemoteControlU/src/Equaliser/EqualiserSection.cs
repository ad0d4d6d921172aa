/*
 * Pairs the rectangle of one equaliser section with its knob.
 */
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser
{
    internal record EqualiserSection(RectF SectionRect, Knob Knob);
}
