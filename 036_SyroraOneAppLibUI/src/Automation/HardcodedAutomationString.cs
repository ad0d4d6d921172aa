using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.Automation;

/// <summary>
/// An automation id written in the XAML as it is (not from the automation id lists).
/// </summary>
[ContentProperty(nameof(Value))]
public sealed class HardcodedAutomationString : IMarkupExtension<string>
{
    public string Value { get; set; } = string.Empty;

    public string ProvideValue(System.IServiceProvider serviceProvider) => Value;

    object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
