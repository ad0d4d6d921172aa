namespace Bindables.Maui;

/// <summary>
/// An <c>attribute</c> that defines a normal <c>BindableProperty</c> public property.<br />
/// Example:
/// <code language="cs">
/// [field: Bindable(typeof(string))]
/// public string Text { get; set; }
/// </code>
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
[System.AttributeUsage(System.AttributeTargets.Field)]
internal class BindablePropertyAttribute : System.Attribute
{
    /// <summary>
    /// Returns the specified type of this property.
    /// </summary>
    public System.Type PropertyType { get; }
    /// <summary>
    /// Instructs what <c>OnPropertyChanged</c> callback needs to be attached when creating the <c>BindableProperty</c>.
    /// Defaults to the method defined in the Source Generator.
    /// </summary>
    public string OnPropertyChanged { get; set; }
    /// <summary>
    /// Represents the BindingMode that will be added to the BindableProperty.
    /// </summary>
    public Microsoft.Maui.Controls.BindingMode BindingMode { get; set; }
    /// <summary>
    /// Defines a default value getter.
    /// </summary>
    public string DefaultValueField { get; set; }
    /// <summary>
    /// Defines a <see cref="BindableProperty"/>
    /// </summary>
    /// <param name="propertyType">Specifies the type of the BindableProperty</param>
    public BindablePropertyAttribute(System.Type propertyType) => PropertyType = propertyType;
}
