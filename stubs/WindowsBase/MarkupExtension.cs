// Stand-in for WPF's System.Windows.Markup.MarkupExtension and its attributes (System.Xaml): only the members the project calls.
namespace System.Windows.Markup
{
    /// <summary>A value XAML computes when it loads a property (XAML is loaded by the WPF program only).</summary>
    public abstract class MarkupExtension
    {
        public abstract object ProvideValue(IServiceProvider serviceProvider);
    }

    /// <summary>The object and property a markup extension provides the value for.</summary>
    public interface IProvideValueTarget
    {
        object TargetObject { get; }

        object TargetProperty { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MarkupExtensionReturnTypeAttribute : Attribute
    {
        public MarkupExtensionReturnTypeAttribute(Type returnType)
        {
            ReturnType = returnType;
        }

        public Type ReturnType { get; }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class ConstructorArgumentAttribute : Attribute
    {
        public ConstructorArgumentAttribute(string argumentName)
        {
            ArgumentName = argumentName;
        }

        public string ArgumentName { get; }
    }
}
