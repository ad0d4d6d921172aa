namespace Bindables.Maui;

/// <summary>
/// An <c>attribute</c> that defines an attached <c>BindableProperty</c> property.<br />
/// Example:
/// <code language="cs">
/// [field: Attached(typeof(string))]
/// public string MyAttached { get; set; }
/// // The generator will produce a "GetMyAttachedValue", if no getter is defined and a "SetMyAttachedValue" method.
///
/// // Once done, you can use the property, like so:
/// var label = new Label();
/// label.SetMyAttachedValue("my value", What.ever);
/// </code>
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
[System.AttributeUsage(System.AttributeTargets.Field)]
internal class AttachedPropertyAttribute : System.Attribute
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
    /// Defines an attached <see cref="BindableProperty"/>
    /// </summary>
    /// <param name="propertyType">Specifies the type of the BindableProperty</param>
    public AttachedPropertyAttribute(System.Type propertyType) => PropertyType = propertyType;
}
