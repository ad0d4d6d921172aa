/*
 * Resolves string resource keys to text, from XAML through ProvideValue or from code through the
 * static helpers; both forward to the GetString-family extension methods on the key string. In
 * XAML the locale comes from the target element's Locale attached property, so setting it on a
 * container switches the strings of everything below it.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Markup extension giving the text of a string resource key ("String.X.Y") in the locale set on the target
    /// element through <see cref="LocaleProperty"/> (inherited down the tree; null is the current locale).
    /// The static members resolve keys from code the same way.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class PhoenixStringExtension : MarkupExtension
    {
        /// <summary>
        /// Inherits carries a value set on a container down to every descendant; an element with no
        /// value anywhere above it reads null.
        /// </summary>
        public static readonly DependencyProperty LocaleProperty =
            DependencyProperty.RegisterAttached("Locale", typeof(string), typeof(PhoenixStringExtension),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public PhoenixStringExtension()
        {
        }

        public PhoenixStringExtension(object resourceKey)
        {
            ResourceKey = resourceKey;
        }

        /// <summary>
        /// Maps ResourceKey back to the one-argument constructor for XAML, so the positional and
        /// the named form of the key mean the same.
        /// </summary>
        [ConstructorArgument("resourceKey")]
        public object ResourceKey { get; set; }

        public static string GetLocale(DependencyObject element)
        {
            return (string)element.GetValue(LocaleProperty);
        }

        public static void SetLocale(DependencyObject element, string value)
        {
            element.SetValue(LocaleProperty, value);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            // A missing service provider, a missing target or a target that is not a
            // DependencyObject all give a null locale.
            var locale = target?.TargetObject is DependencyObject element ? GetLocale(element) : null;
            // A string is returned, not a binding, so changing Locale later does not update text
            // already provided; ToString accepts a key of any object type.
            return GetString(ResourceKey?.ToString(), locale);
        }

        public static string GetString(string resourceKey)
        {
            return resourceKey.GetString();
        }

        public static string GetString(string resourceKey, string locale)
        {
            return resourceKey.GetString(locale);
        }

        /// <summary>
        /// Returns a delegate instead of the text, so the caller can resolve the key again later.
        /// </summary>
        public static Func<string> GetStringResolver(string resourceKey)
        {
            return resourceKey.GetStringResolver();
        }

        public static string GetBrandedString(string resourceKey)
        {
            return resourceKey.GetBrandedString();
        }

        /// <summary>
        /// Try form for keys that may have no branded string; result holds whatever the extension
        /// method sets.
        /// </summary>
        public static bool TryGetBrandedString(string resourceKey, out string result)
        {
            return resourceKey.TryGetBrandedString(out result);
        }
    }
}
