/*
 * Every lookup ends in the private TryGetString. The public overloads first get the UI resource
 * manager from the service locator, which can be null. They ask it for a merged dictionary for a
 * locale or for the current brand and pass that dictionary on. The Get variants drop the success
 * flag and return whatever text was produced, so a missing key still yields a string. The resolver
 * variants capture the key and run the lookup on each call of the returned function.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Resolves string keys ("String.X.Y") to the text of the string resources merged by the UI resource manager for
    /// the current (or a given) locale. A missing key gives the key between question marks, so the gap stays visible.
    /// </summary>
    public static class StringResourceExtensions
    {
        public static string GetString(this string resourceKey)
        {
            return resourceKey.GetString(null);
        }

        public static string GetString(this string resourceKey, string locale)
        {
            resourceKey.TryGetString(locale, out var result);
            return result;
        }

        public static Func<string> GetStringResolver(this string resourceKey)
        {
            // The lookup runs each time the function is called, not when it is built, so every
            // call reads the dictionary as it is at that moment.
            return () => resourceKey.GetString();
        }

        public static Func<string> GetStringResolver(this string resourceKey, string locale)
        {
            return () => resourceKey.GetString(locale);
        }

        public static bool TryGetString(this string resourceKey, string locale, out string result)
        {
            var resourceManager = GetResourceManager();
            // Without a manager the dictionary stays null, and the lookup below returns the
            // "?key?" text.
            var resources = resourceManager?.GetMergedResourceDictionary(locale: locale);
            return TryGetString(resourceKey, locale, resources, out result);
        }

        /// <summary>
        /// The string of the current brand's resources (e.g. brand-specific number formats).
        /// </summary>
        public static string GetBrandedString(this string resourceKey)
        {
            resourceKey.TryGetBrandedString(out var result);
            return result;
        }

        public static bool TryGetBrandedString(this string resourceKey, out string result)
        {
            var resourceManager = GetResourceManager();
            var resources = resourceManager?.GetMergedResourceDictionary(brand: resourceManager.CurrentBrand?.Id);
            return TryGetString(resourceKey, null, resources, out result);
        }

        private static bool TryGetString(string resourceKey, string locale, ResourceDictionary resources, out string result)
        {
            // The design-time branch is taken only when a dictionary exists, and
            // DesignTimeStringExtensions then decides the result.
            if (resources != null && locale.IsDesignTimeLocale())
            {
                return DesignTimeStringExtensions.TryGetDesignTimeString(resourceKey, locale, resources, out result);
            }

            // For example, a missing "String.A.B" gives "?String.A.B?" and false, and a null key
            // gives "??".
            if (resourceKey == null || resources == null || !resources.Contains(resourceKey))
            {
                result = "?" + resourceKey + "?";
                return false;
            }

            // A key that is present with a null value yields a null result, yet still returns
            // true.
            result = resources[resourceKey]?.ToString();
            return true;
        }

        private static IUiResourceManager GetResourceManager()
        {
            // The locator is not touched in the designer or before a location provider is set, and
            // any resolution exception becomes null, so the lookup cannot fail here.
            if (DesignerPropertiesHelper.IsInDesignMode || !ServiceLocator.IsLocationProviderSet)
            {
                return null;
            }

            try
            {
                return ServiceLocator.Current.GetInstance<IUiResourceManager>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
