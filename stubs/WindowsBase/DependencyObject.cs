// Stand-in for WPF's System.Windows.DependencyObject / DependencyProperty / PropertyMetadata (WindowsBase, PresentationFramework): only the members the project calls.
using System.Collections.Generic;

namespace System.Windows
{
    [Flags]
    public enum FrameworkPropertyMetadataOptions
    {
        None = 0,
        Inherits = 32,
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; }
    }

    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags)
            : base(defaultValue)
        {
            Inherits = (flags & FrameworkPropertyMetadataOptions.Inherits) != 0;
        }

        public bool Inherits { get; }
    }

    /// <summary>A property whose value an element holds (here: no element tree, so nothing is inherited from a parent).</summary>
    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            DefaultMetadata = metadata ?? new PropertyMetadata(propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
        }

        public string Name { get; }

        public Type PropertyType { get; }

        public Type OwnerType { get; }

        public PropertyMetadata DefaultMetadata { get; }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata) =>
            new DependencyProperty(name, propertyType, ownerType, defaultMetadata);
    }

    /// <summary>An element's values of dependency properties: the value set on it, else the property's default.</summary>
    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp) => values.TryGetValue(dp, out var value) ? value : dp.DefaultMetadata.DefaultValue;

        public void SetValue(DependencyProperty dp, object value) => values[dp] = value;
    }
}
