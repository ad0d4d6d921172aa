/*
 * Shared base for the appearance managers. It keeps lazily resolved services behind protected
 * helpers for commands, preferences and events, and uses the feature-toggle service to choose a
 * style file. Discovery sends each DLL name through the overridable GetResourceId, skips null and
 * duplicate ids, and labels each entry with GetDisplayName. The static helpers split names of the
 * form prefix + library type + names + optional ".dll" into parts that subclasses turn into ids.
 * Loading builds a relative component URI from the assembly name and asks the factory for the
 * dictionary. It logs argument, XAML parse and IO failures instead of throwing them. No service is
 * resolved until a helper first reads its Lazy value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    /// <summary>
    /// Subclasses that call DiscoverAvailableResources must override GetResourceId, because the
    /// base version throws.
    /// </summary>
    public abstract class UiAppearanceManagerBase
    {
        protected const string AllStringsFileName = "AllStrings.xaml";
        /// <summary>
        /// {0} is the assembly name without extension, so
        /// "Phoenix.Application.Resources.StringLibrary.Foo" becomes
        /// "/Phoenix.Application.Resources.StringLibrary.Foo;component/AllStrings.xaml", the WPF
        /// syntax for a XAML resource inside another assembly.
        /// </summary>
        protected const string StringLibraryUriFormat = "/{0};component/" + AllStringsFileName;
        protected const string FlatStyleLibraryUriFormat = "/{0};component/MergedAllStyles.xaml";
        protected const string StyleLibraryUriFormat = "/{0};component/AllStyles.xaml";
        protected const string LayoutsStyleLibraryUriFormat = "/{0};component/Resizing/ResizingAllStyles.xaml";

        /// <summary>
        /// Matched case-insensitively at the start of the file name. The trailing dot means the
        /// library type tag follows directly after it.
        /// </summary>
        private const string PhoenixResourcePrefix = "Phoenix.Application.Resources.";
        private const string PhoenixResourceSuffix = ".dll";
        private const string PhoenixStringLibraryTag = "StringLibrary";
        private const string PhoenixStyleLibraryTag = "StyleLibrary";
        private const string PhoenixBrandTag = "Brand";
        private const string PhoenixCustomerTag = "Customer";
        private const string PhoenixMarketTag = "Market";

        /// <summary>
        /// ParseDllName returns this single shared instance for every rejected name, so each
        /// rejection hands back the same list object.
        /// </summary>
        private static readonly List<string> EmptyList = new List<string>();

        /// <summary>
        /// These are resolved only when a helper first reads .Value, so building a manager does not
        /// create any of these services.
        /// </summary>
        private readonly Lazy<IResourceDictionaryFactory> resourceDictionaryFactory;
        private readonly Lazy<ICommandCatalog> commandCatalog;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IEventAggregator> eventAggregator;

        protected Lazy<IQueryFeatureTogglesConfiguration> FeatureTogglesConfiguration { get; }

        /// <summary>
        /// True when the NestedResourcesInShell toggle is off. It is re-read on every access, so
        /// each style load sees the toggle's state at that moment.
        /// </summary>
        protected bool UseFlatResources
            => !FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.NestedResourcesInShell);

        protected UiAppearanceManagerBase(Lazy<IResourceDictionaryFactory> resourceDictionaryFactory, 
                                          Lazy<ICommandCatalog> commandCatalog, 
                                          Lazy<IPreferenceManager> preferenceManager , 
                                          Lazy<IEventAggregator> eventAggregator,
                                          Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration)
        {
            this.resourceDictionaryFactory = resourceDictionaryFactory;
            this.commandCatalog = commandCatalog;
            this.preferenceManager = preferenceManager;
            this.eventAggregator = eventAggregator;

            FeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
        }

        protected void RegisterCommand(IPhoenixCommand command)
        {
            commandCatalog.Value.RegisterCommand(command);
        }

        protected T GetPreference<T>(PreferencePath path)
        {
            return preferenceManager.Value.GetPreference<T>(path);
        }

        protected void SetPreference<T>(PreferencePath path, T value)
        {
            preferenceManager.Value.SetPreference(path, value);
        }

        protected void SubscribeToEvent<TEventType>(Action<TEventType> action, 
                                                    EventThread threadOption = EventThread.UIThread) where TEventType : PhoenixEvent<TEventType>, new()
        {
            eventAggregator.Value.Subscribe(action, threadOption);
        }

        protected void PublishEvent<TEventType>(TEventType theEvent) where TEventType : PhoenixEvent<TEventType>, new()
        {
            eventAggregator.Value.Publish(theEvent);
        }

        /// <summary>
        /// Returning null makes DiscoverAvailableResources skip that DLL. A non-null result becomes
        /// the entry's id.
        /// </summary>
        public virtual string GetResourceId(string dllName)
        {
            throw new NotImplementedException("All derived classes that expect to discover available resources " +
                                              "must implement this method.");
        }

        public virtual string GetDisplayName(string resourceId)
        {
            return resourceId;
        }

        /// <summary>
        /// The caller receives a new List. An empty or null input yields an empty list rather than
        /// an exception, so an override can still insert entries.
        /// </summary>
        public virtual IList<UiResourceInfo> DiscoverAvailableResources(IReadOnlyList<string> dllNames)
        {
            var uiResourceInfos = new List<UiResourceInfo>();

            // Don't throw an exception if no resource could be found; simply return the empty list.
            if (dllNames.IsNullOrEmpty())
            {
                return uiResourceInfos;
            }

            foreach (var dllName in dllNames)
            {
                var resourceId = GetResourceId(dllName);
                // The first DLL that yields a given id wins, and later DLLs with the same id are
                // dropped. The != comparison is ordinal and case-sensitive, so "Acme" and "acme"
                // both survive.
                if (resourceId != null && 
                    uiResourceInfos.All(r => r.Id != resourceId))
                {
                    var resourceDisplayName = GetDisplayName(resourceId);
                    // Discovered entries are never marked as default; only an override can add a
                    // default entry.
                    var uiResourceInfo = new UiResourceInfo(resourceId, resourceDisplayName, dllName, false);
                    uiResourceInfos.Add(uiResourceInfo);
                }
            }

            return uiResourceInfos;
        }
        
        #region Resource helpers
        /// <summary>
        /// Each check is a whole-string, case-insensitive match, so "brand" counts as a tag but
        /// "BrandX" does not.
        /// </summary>
        public static bool IsTag(string part)
        {
            return IsCustomerTag(part) ||
                   IsMarketTag(part)   ||
                   IsBrandTag(part)    ||
                   IsStyleLibraryTag(part) ||
                   IsStringLibraryTag(part);
        }

        /// <summary>
        /// Unlike the *Tag checks, this matches the tag anywhere in the name, case-insensitively,
        /// so a full file name such as "Phoenix.Application.Resources.StringLibrary.Foo.dll" also
        /// returns true.
        /// </summary>
        public static bool IsStringLibrary(string libraryName)
        {
            return libraryName.IndexOf(PhoenixStringLibraryTag, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool IsStyleLibrary(string libraryName)
        {
            return libraryName.IndexOf(PhoenixStyleLibraryTag, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool IsStringLibraryTag(string part)
        {
            return string.Compare(part, PhoenixStringLibraryTag, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsStyleLibraryTag(string part)
        {
            return string.Compare(part, PhoenixStyleLibraryTag, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsBrandTag(string part)
        {
            return string.Compare(part, PhoenixBrandTag, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsCustomerTag(string part)
        {
            return string.Compare(part, PhoenixCustomerTag, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsMarketTag(string part)
        {
            return string.Compare(part, PhoenixMarketTag, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Example: "C:\bin\Phoenix.Application.Resources.StyleLibrary.Brand.Acme.dll" loses its
        /// directory and prefix to give "StyleLibrary.Brand.Acme.dll", loses ".dll" to give
        /// "StyleLibrary.Brand.Acme", and returns ["StyleLibrary", "Brand", "Acme"]. The type tag
        /// stays at index 0 of the result.
        /// </summary>
        public static IList<string> ParseDllName(string libraryName)
        {
            if (string.IsNullOrEmpty(libraryName))
            {
                return EmptyList;
            }
            // Path.GetFileName drops any directory. A path that ends in a separator leaves an
            // empty name, which is why the check runs a second time.
            libraryName = Path.GetFileName(libraryName);
            if (string.IsNullOrEmpty(libraryName))
            {
                return EmptyList;
            }

            // The library name should start with the below prefix,
            if (!libraryName.StartsWith(PhoenixResourcePrefix, StringComparison.OrdinalIgnoreCase))
            {                
                return EmptyList;
            }

            // Remove the prefix above, and if there's anything left
            var parts = libraryName.Substring(PhoenixResourcePrefix.Length);

            // Optionally, remove a ".dll" suffix,
            if (parts.EndsWith(PhoenixResourceSuffix, StringComparison.OrdinalIgnoreCase))
            {
                // Remove keeps only the characters before the suffix, so "StringLibrary.Foo.dll"
                // becomes "StringLibrary.Foo".
                parts = parts.Remove(parts.Length - PhoenixResourceSuffix.Length);
            }

            // Split the remaining parts up
            var splitParts = parts.Split(new [] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            // and ensure that there are at least two. The first is the library type, and the ones following
            // are actual (nested) name(s).
            if (splitParts.Length < 2)
            {
                return EmptyList;
            }

            // Make sure the first one isn't garbage
            var type = splitParts[0];
            // Only the two library tags are accepted as the type, compared case-insensitively.
            // Brand, Customer and Market tags are rejected in this first position.
            if (!IsStringLibraryTag(type) && !IsStyleLibraryTag(type))
            {
                return EmptyList;
            }

            return splitParts.ToList();
        }
        #endregion Resource helpers

        /// <summary>
        /// An empty name is ignored silently. The extension is stripped because the component URI
        /// uses the assembly name, not the file name.
        /// </summary>
        protected void AddResourceDictionary(ICollection<ResourceDictionary> resourceDictionaries,
                                             bool isStyle,
                                             bool isStyleFlattenable,
                                             string dllName)
        {
            if (string.IsNullOrEmpty(dllName))
            {
                return;
            }

            // GetFileNameWithoutExtension also drops any directory, so a full path yields just the
            // assembly name.
            var dllNameWithoutExtention = Path.GetFileNameWithoutExtension(dllName);
            try
            {
                var resourceDictionary = isStyle ?
                                            GetStylesResourceFromDll(dllNameWithoutExtention, UseFlatResources, isStyleFlattenable) :
                                            GetStringsResourceFromDll(dllNameWithoutExtention);
                resourceDictionaries.Add(resourceDictionary);
            }
            catch (Exception ex) when (ex is ArgumentException ||
                                       ex is System.Windows.Markup.XamlParseException ||
                                       ex is IOException)
            {
                // Only the three filtered exception types are caught here; any other exception
                // reaches the caller. On failure nothing is added, so the collection simply lacks
                // this DLL's dictionary.
                var errorMessage = string.Format(CultureInfo.InvariantCulture, "Unable to load the resource dictionary in '{0}'", dllName);
                LoggingExtensions.Logger<UiAppearanceManagerBase>().Error(errorMessage, ex);
            }
        }

        /// <summary>
        /// Same as the style path, except that it always loads the resizing styles file and ignores
        /// the flat-resources toggle.
        /// </summary>
        protected void AddLayoutResourceDictionary(ICollection<ResourceDictionary> resourceDictionaries,
                                                   string dllName)
        {
            if (string.IsNullOrEmpty(dllName))
            {
                return;
            }

            var dllNameWithoutExtention = Path.GetFileNameWithoutExtension(dllName);
            try
            {
                var resourceDictionary = GetLayoutsStylesResourceFromDll(dllNameWithoutExtention);
                resourceDictionaries.Add(resourceDictionary);
            }
            catch (Exception ex) when (ex is ArgumentException ||
                                       ex is System.Windows.Markup.XamlParseException ||
                                       ex is IOException)
            {
                var errorMessage = string.Format(CultureInfo.InvariantCulture, "Unable to load the resource dictionary in '{0}'", dllName);
                LoggingExtensions.Logger<UiAppearanceManagerBase>().Error(errorMessage, ex);
            }
        }

        private ResourceDictionary GetStringsResourceFromDll(string trimmedDllName)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, StringLibraryUriFormat, trimmedDllName), UriKind.Relative);

            return resourceDictionaryFactory.Value.Create(uri);
        }

        private ResourceDictionary GetStylesResourceFromDll(string trimmedDllName, bool flatResource, bool isStyleFlattenable)
        {
            // MergedAllStyles.xaml is used only when flat resources are on and the caller says the
            // style can be flattened. Every other combination loads AllStyles.xaml.
            var libraryFormat = flatResource ? isStyleFlattenable ? FlatStyleLibraryUriFormat : StyleLibraryUriFormat
                                             : StyleLibraryUriFormat;

            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, libraryFormat, trimmedDllName), UriKind.Relative);

            return resourceDictionaryFactory.Value.Create(uri);
        }

        private ResourceDictionary GetLayoutsStylesResourceFromDll(string trimmedDllName)
        {
            var uri = new Uri(
                string.Format(CultureInfo.InvariantCulture, LayoutsStyleLibraryUriFormat, trimmedDllName),
                UriKind.Relative);

            return resourceDictionaryFactory.Value.Create(uri);
        }
    }
}
