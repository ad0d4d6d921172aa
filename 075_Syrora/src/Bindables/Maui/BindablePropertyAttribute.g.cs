namespace Bindables.Maui;

using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

/// <summary>
/// Marks the field as a BindableProperty and generates a property to wrap it.
/// </summary>
[System.CodeDom.Compiler.GeneratedCodeAttribute("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
[System.AttributeUsage(System.AttributeTargets.Field)]
internal class BindablePropertyAttribute : System.Attribute
{
    public Type PropertyType { get; }
    public string? OnPropertyChanged { get; set; }
    public string? DefaultValueField { get; set; }
    public BindingMode BindingMode { get; set; }

    public BindablePropertyAttribute(Type propertyType)
    {
        PropertyType = propertyType;
    }
}
