/*
 * A square checkbox control that exposes a two-way IsChecked value and a Text label as bindable
 * properties, and flips IsChecked on each click.
 */
using System;
using Bindables.Maui;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class SquareCheckbox
{
    #region Bindable Properties

    /// <summary>
    /// Two-way mode lets clicks made in the control flow back to the bound source.
    /// </summary>
    [Bindables.Maui.BindableProperty(typeof(bool), BindingMode = BindingMode.TwoWay)]
    public static readonly Microsoft.Maui.Controls.BindableProperty IsCheckedProperty;

    [Bindables.Maui.BindableProperty(typeof(string))]
    public static readonly Microsoft.Maui.Controls.BindableProperty TextProperty;

    #endregion
    public SquareCheckbox()
    {
        InitializeComponent();
    }

    private void Checkbox_OnClicked(object sender, EventArgs e)
    {
        // Setting the bindable property lets the two-way binding push the toggled value out.
        SetValue(IsCheckedProperty, !IsChecked);
    }
}
