/*
 * Builds a Thickness whose four sides come from the dynamic resources keyed
 * "Double.Spacing.{side}". Each side's resource reference is wrapped in a BindingProxy, with a
 * one-way Binding to that proxy's Data, and ProvideValue returns a MultiBinding over those
 * bindings. When the target is an element, the proxies are stored in that element's Resources
 * first. When the target is a style setter, a converter stores them once its Self binding yields
 * the element. If that store changed anything, the converter triggers another pass through
 * ManualRefreshBinding and reads the proxies' Data directly for the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <remarks>
    /// Thickness Markup extension.
    /// </remarks>
    [MarkupExtensionReturnType(typeof(Thickness))]
    public class DynamicThicknessExtension : MarkupExtension
    {
        /// <summary>
        /// Filled with Spacing.ToString(), so a side set to a Spacing member named M looks up
        /// "Double.Spacing.M".
        /// </summary>
        private const string DoubleSpacingResourceKeyFormat = "Double.Spacing.{0}";

        /// <summary>
        /// Filled with "{container Id}.{side name}", giving one key per side for each
        /// BindingsContainer.
        /// </summary>
        private const string BindingProxyKeyPrefixFormat = "DynamicThickness.BindingProxy.{0}";

        #region PublicProperties
        /// <summary>
        /// Each side is looked up on its own; a side left unset uses the default Spacing value's
        /// resource key.
        /// </summary>
        public Spacing Left { get; set; }
        public Spacing Top { get; set; }
        public Spacing Right { get; set; }
        public Spacing Bottom { get; set; }
        #endregion

        /// <summary>
        /// Returns both parts because the binding reads the proxy and the proxy must also be placed
        /// in an element's Resources later.
        /// </summary>
        internal static (Binding Binding, BindingProxy Proxy) CreateBindingProxyAndBindingForSpacing(Spacing spacing)
        {
            // ProvideValue is called with a null service provider, so the proxy receives the
            // reference DynamicResourceExtension returns, not a resolved double.
            var proxy = new BindingProxy(((MarkupExtension)new DynamicResourceExtension(string.Format(DoubleSpacingResourceKeyFormat, spacing.ToString()))).ProvideValue(null));
            // OneWay, since a Thickness computed from resources is never pushed back into them.
            var binding = new Binding { Source = proxy, Path = new PropertyPath(BindingProxy.DataProperty), Mode = BindingMode.OneWay };
            return (binding, proxy);
        }

        /// <summary>
        /// Holds the four side pairs from a single ProvideValue call, plus a GUID Id that keeps
        /// their resource keys apart from those of any other use of the extension.
        /// </summary>
        private class BindingsContainer : INotifyPropertyChanged
        {
            public (Binding Binding, BindingProxy Proxy) Left { get; }
            public (Binding Binding, BindingProxy Proxy) Top { get; }
            public (Binding Binding, BindingProxy Proxy) Right { get; }
            public (Binding Binding, BindingProxy Proxy) Bottom { get; }
            public Binding ManualRefreshBinding { get; }
            /// <summary>
            /// Always null; bindings only observe it so that RefreshBindings can make them re-read.
            /// </summary>
            public object ManualRefreshBindingValue { get; }
            public string Id { get; } = Guid.NewGuid().ToString("N");
            public event PropertyChangedEventHandler PropertyChanged;

            public void RefreshBindings()
            {
                // Raising the change makes ManualRefreshBinding update, which re-runs the style
                // converter's Convert.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ManualRefreshBindingValue"));
            }

            public BindingsContainer((Binding Binding, BindingProxy Proxy) left, (Binding Binding, BindingProxy Proxy) top, (Binding Binding, BindingProxy Proxy) right, (Binding Binding, BindingProxy Proxy) bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                this.ManualRefreshBinding = new Binding { Source = this, Path = new PropertyPath("ManualRefreshBindingValue") };
            }

            /// <summary>
            /// Any side whose Data is null or not a double becomes 0; for example, Data of 8.0 on
            /// Left only gives Thickness(8,0,0,0).
            /// </summary>
            public Thickness GetThicknessFromBindings()
            {
                var left = (Left.Proxy.Data as double?) ?? 0;
                var top = (Top.Proxy.Data as double?) ?? 0;
                var right = (Right.Proxy.Data as double?) ?? 0;
                var bottom = (Bottom.Proxy.Data as double?) ?? 0;
                return new Thickness(left, top, right, bottom);
            }

            public IReadOnlyCollection<BindingProxy> GetAllProxies()
            {
                return new[] { Left.Proxy, Top.Proxy, Right.Proxy, Bottom.Proxy };
            }
        }

        /// <summary>
        /// Returns true if any side's proxy was added or its Data replaced, and false when all four
        /// keys already held the same Data.
        /// </summary>
        private static bool SetBindingProxiesOnParentsResources(BindingsContainer bindingsContainer, FrameworkElement parent)
        {
            bool SetBinding(string id, BindingProxy newBindingProxy)
            {
                var key = string.Format(BindingProxyKeyPrefixFormat, bindingsContainer.Id + "." + id);
                // Read before the Contains check; for a missing key it is simply unused.
                var oldBindingProxy = parent.Resources[key] as BindingProxy;
                // The first call for an element adds the new proxy itself under the key.
                if (!parent.Resources.Contains(key))
                {
                    parent.Resources[key] = newBindingProxy;
                    return true;
                }
                else if (oldBindingProxy.Data != newBindingProxy.Data)
                {
                    // Later calls keep the stored proxy and copy the new Data into it. Both values
                    // are typed object, so the comparison above is by reference.
                    oldBindingProxy.Data = newBindingProxy.Data;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Each result goes into a variable so all four sides are written; a direct || chain
            // would stop after the first true.
            var leftRes = SetBinding(nameof(Left), bindingsContainer.Left.Proxy);
            var topRes = SetBinding(nameof(Top), bindingsContainer.Top.Proxy);
            var rightRes = SetBinding(nameof(Right), bindingsContainer.Right.Proxy);
            var bottomRes = SetBinding(nameof(Bottom), bindingsContainer.Bottom.Proxy);
            return leftRes || topRes || rightRes || bottomRes;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created before the SharedDp check, so it is discarded when that branch returns.
            var bindingsContainer = InitializeBindings();

            var provideValueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            // When the target is WPF's internal SharedDp, a fresh extension with the same sides is
            // returned instead of a binding.
            if (provideValueTarget.TargetObject.GetType().FullName == "System.Windows.SharedDp")
            {
                return new DynamicThicknessExtension { Left = this.Left, Top = this.Top, Right = this.Right, Bottom = this.Bottom };
            }

            // A real element or other DependencyObject takes the direct path; anything else, such
            // as a Setter, takes the style path.
            if (provideValueTarget.TargetObject is DependencyObject dependencyObject)
            {
                return CreateFinalBindingForDependencyObject(bindingsContainer, dependencyObject).ProvideValue(serviceProvider);
            }
            else
            {
                return CreateFinalBindingForStyle(bindingsContainer).ProvideValue(serviceProvider);
            }
        }

        private MultiBinding CreateFinalBindingForDependencyObject(BindingsContainer bindingsContainer, DependencyObject dependencyObject)
        {
            // Only a FrameworkElement has Resources; another DependencyObject gets the
            // MultiBinding without stored proxies.
            if (dependencyObject is FrameworkElement frameworkElement)
            {
                SetBindingProxiesOnParentsResources(bindingsContainer, frameworkElement);
            }

            // Child order Left, Top, Right, Bottom is the order CommonUI.ThicknessConverter
            // receives its four values.
            var finalBinding = new MultiBinding
            {
                Bindings = { bindingsContainer.Left.Binding, bindingsContainer.Top.Binding, bindingsContainer.Right.Binding, bindingsContainer.Bottom.Binding },
                Converter = new CommonUI.ThicknessConverter()
            };
            return finalBinding;
        }

        private MultiBinding CreateFinalBindingForStyle(BindingsContainer bindingsContainer)
        {
            // Self resolves to the element that the style is applied to, which is not known while
            // the setter is parsed.
            var findTargetBinding = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
            // The converter only reads the first value. The other five bindings are there because
            // a change in any of them makes the MultiBinding call Convert again.
            var finalBinding = new MultiBinding
            {
                Bindings = { findTargetBinding, bindingsContainer.ManualRefreshBinding, bindingsContainer.Left.Binding, bindingsContainer.Top.Binding, bindingsContainer.Right.Binding, bindingsContainer.Bottom.Binding },
                Converter = new FinalBindingForStyleConverter(bindingsContainer)
            };
            return finalBinding;
        }

        private BindingsContainer InitializeBindings()
        {
            return new BindingsContainer(CreateBindingProxyAndBindingForSpacing(Left), CreateBindingProxyAndBindingForSpacing(Top), CreateBindingProxyAndBindingForSpacing(Right), CreateBindingProxyAndBindingForSpacing(Bottom));
        }

        /// <summary>
        /// Each instance shares its BindingsContainer with the MultiBinding it serves, so one
        /// converter handles one extension use.
        /// </summary>
        private class FinalBindingForStyleConverter : IMultiValueConverter
        {
            private readonly BindingsContainer bindingsContainer;

            public FinalBindingForStyleConverter(BindingsContainer bindingsContainer)
            {
                this.bindingsContainer = bindingsContainer;
            }

            /// <summary>
            /// values[0] is the Self binding's result; it is not an element until the binding has
            /// resolved.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                return GetFinalThickness(values[0]);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // The produced Thickness cannot be split back into resource values.
                throw new NotSupportedException();
            }

            private object GetFinalThickness(object findTargetBinding)
            {
                if(findTargetBinding is FrameworkElement frameworkElement)
                {
                    bool anythingChanged = SetBindingProxiesOnParentsResources(bindingsContainer, frameworkElement);
                    // The refresh is posted so it runs after this Convert returns. The next
                    // Convert then finds the same Data, gets false back and posts nothing more,
                    // which ends the cycle.
                    if (anythingChanged) SynchronizationContext.Current.Post(_ => bindingsContainer.RefreshBindings(), null);
                }
                // Returned even when no element is available yet, in which case unresolved sides
                // give 0.
                return bindingsContainer.GetThicknessFromBindings();
            }
        }
    }
}
