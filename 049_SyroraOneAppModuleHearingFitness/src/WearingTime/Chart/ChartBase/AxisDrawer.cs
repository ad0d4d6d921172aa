/*
 * Keeps a reusable pool of axis labels for chart axis drawers: a label with Opacity 0 counts as
 * free and is handed out again, and a new label is created and added to the given layout only when
 * none is free.
 */
using System.Collections.Generic;
using Bindables.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public abstract partial class AxisDrawer : Element
{
    protected readonly List<CenterPivotLabel> Labels = new();

    [BindableProperty(typeof(Style))]
    public static readonly BindableProperty LabelStyleProperty;

    protected CenterPivotLabel GetUnusedLabel(AbsoluteLayout axisLayout)
    {
        // Opacity 0 is the only mark of a free label, and nothing here changes opacity, so a label
        // stays taken until a caller hides it.
        var label = Labels.Find(x => x.Opacity == 0);
        if (label != null)
            return label;

        label = CreateLabel(axisLayout);
        Labels.Add(label);
        return label;
    }

    private CenterPivotLabel CreateLabel(AbsoluteLayout layout)
    {
        // Style is assigned once at creation, so later LabelStyle changes do not reach labels
        // already in the pool.
        var label = new CenterPivotLabel { Style = LabelStyle };

        layout.Add(label);
        // Width and height of -1 let AbsoluteLayout size the label to its content; the bounds stay
        // at the origin and placement is done by translation.
        AbsoluteLayout.SetLayoutBounds(label, new Rect(0, 0, -1, -1));
        AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.None);

        return label;
    }
}
