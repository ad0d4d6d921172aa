using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Freezable holding a value in <see cref="Data"/>: placed in resources, it hands a binding or dynamic resource
    /// on to elements outside the visual tree (columns, tooltips, converters).
    /// </summary>
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(nameof(Data), typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        public BindingProxy()
        {
        }

        public BindingProxy(object data)
        {
            Data = data;
        }

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
