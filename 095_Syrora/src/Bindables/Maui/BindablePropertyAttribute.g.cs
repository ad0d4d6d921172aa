#nullable enable
#pragma warning disable CS1591
using System;
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;

namespace Bindables.Maui
{
    /// <summary>
    /// Indicates that the attributed field is used to generate a bindable property.
    /// </summary>
    /// <param name="propertyType">
    /// The type of the property to be generated (e.g., <see cref="bool"/> or <see cref="int"/>).
    /// </param>
    [GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    [AttributeUsage(AttributeTargets.Field)]
    class BindablePropertyAttribute(Type propertyType) : Attribute
    {
        /// <summary>
        /// The type of the property to be generated (e.g., <see cref="bool"/> or <see cref="int"/>).
        /// </summary>
        public Type PropertyType { get; } = propertyType;

        /// <summary>
        /// Specified method is invoked when the underlying bindable property changes.
        /// Format: "[<c><see langword="partial"/></c>] <see langword="void"/> <i>{METHOD_NAME}</i>(<i>Type</i> value)", where <i>Type</i> is the type of the field.
        /// </summary>
        public string? OnPropertyChanged { get; set; }

        /// <summary>
        ///  Specifies the default value of the property as a constant for serialization and other purposes.
        /// </summary>
        /// <remarks>
        /// This parameter takes precedence over the default value of the field, which can sometimes be undesirable.
        /// </remarks>
        public string? DefaultValueField { get; set; }

        /// <summary>
        /// Indicates whether the the property, by default, should send or receive notifications when the source property changes.
        /// </summary>
        public BindingMode BindingMode { get; set; }
    }
}
#nullable restore
