/*
 * Looks up a resource by a key built from Prefix, the bound value and Suffix, using the resource
 * dictionary that belongs to the calling thread. Subclasses can reshape the key through
 * PrepareResourceKey. String or object targets get text fallbacks when the key is missing, while
 * other targets get UnsetValue so the binding falls back. Both managers are held as Lazy and read
 * only on the paths that need them: a thread other than the application's, or a PhoenixString
 * resource.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    [ValueConversion(typeof(String), typeof(object))]
    public class KeyToResourceConverter : IValueConverter
    {
        private readonly Lazy<INewUIThreadResourcesManager> newUIThreadResourcesManager;
        private readonly Lazy<Core.IUiResourceManager> uiResourceManager;

        public KeyToResourceConverter() : this(
            LazyServiceLocator.GetInstance<INewUIThreadResourcesManager>(),
            LazyServiceLocator.GetInstance<Core.IUiResourceManager>())
        { }

        /// <summary>
        /// Default: true, null or empty values are converted as well.
        /// If false, null is returned for null or empty values (for example, if the key is unset because the viewmodel isn't initialized yet).
        /// </summary>
        public bool ConvertNullOrEmptyValues { get; set; } = true;

        internal KeyToResourceConverter(
            Lazy<INewUIThreadResourcesManager> newUIThreadResourcesManager, 
            Lazy<Core.IUiResourceManager> uiResourceManager)
        {
            this.newUIThreadResourcesManager = newUIThreadResourcesManager;
            this.uiResourceManager = uiResourceManager;
        }

        public String Prefix { get; set; }
        public String Suffix { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Because value as string is null for any non-string, turning ConvertNullOrEmptyValues
            // off also returns null for non-string values such as numbers or enums.
            if (!ConvertNullOrEmptyValues && string.IsNullOrEmpty(value as string))
            {
                return null;
            }

            var resourceKey = PrepareResourceKey(value);

            // With Prefix, Suffix and value all null the key is empty, which is logged and yields
            // null.
            if (String.IsNullOrEmpty(resourceKey))
            {
                this.Logger().Warn("Resource key is empty!");
                return null;
            }

            ResourceDictionary resourceDictionary = GetResourcesForCallingThread();
            //DependencyProperty.UnsetValue may not automatically be ignored for Format-Methods
            if (targetType == typeof(string) || targetType == typeof(object))
            {
                if (!resourceDictionary.Contains(resourceKey))
                {
                    if (PhoenixStringExtension.TryGetBrandedString(resourceKey, out var rebrandedString))
                    {
                        return rebrandedString;
                    }
                    this.Logger().Warn("Resource not found. Resource Key='{0}'", resourceKey);
                    // A missing key first tries a branded string, then returns the key wrapped in
                    // question marks, for example ?Title? for the key Title, so gaps show up in
                    // the UI.
                    return "?" + resourceKey + "?";
                }

                var resource = resourceDictionary[resourceKey];

                if (null != resource && resource.GetType() == typeof(Core.PhoenixString))
                {
                    // The current locale id decides whether the text is returned as a design-time
                    // string built from the resource text.
                    var uiCulture = uiResourceManager.Value?.CurrentLocale?.Id;

                    if (DesignTimeStringExtensions.IsDesignTimeLocale(uiCulture))
                    { 
                        return DesignTimeStringExtensions.BuildDesignTimeString(resource.ToString(), uiCulture);
                    }
                    return resource.ToString();
                }

                // A non-string resource bound to a string target becomes its ToString text; object
                // targets get the resource as it is.
                if (targetType == typeof(string) && resource?.GetType() != typeof(string))
                {
                    return resource?.ToString();
                }

                return resource;
            }
            else
            {
                if (resourceDictionary.Contains(resourceKey))
                {
                    return resourceDictionary[resourceKey];
                }

                return DependencyProperty.UnsetValue;
            }
        }

        private ResourceDictionary GetResourcesForCallingThread()
        {
            Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            // The application's dispatcher thread uses Application.Current.Resources; any other
            // thread gets the dictionary the manager keeps for its managed thread id.
            if (System.Windows.Application.Current.Dispatcher == dispatcher)
            {
                return System.Windows.Application.Current.Resources;
            }

            return newUIThreadResourcesManager.Value.GetResourcesForNewUIThread(
                Thread.CurrentThread.ManagedThreadId);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected virtual String PrepareResourceKey(object value)
        {
            return Prefix + value + Suffix;
        }
    }
}
