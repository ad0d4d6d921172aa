/*
 * Builds and keeps up to date the application's merged WPF resource dictionaries from the current
 * style, locale, brand, customer, market and layout selections. Initialize snapshots the culture,
 * initializes the sub-managers in a fixed order, maps resource file paths to qualifiers, and
 * subscribes to the change events only when that map is non-empty. GetAllResourceDictionaries
 * fills any missing selector from the sub-managers and walks a fixed sequence of qualifiers,
 * ending with the application's string dictionary. MergeResourceDictionariesIntoOne diffs that
 * list against what a target dictionary already merges. Change handlers rebuild
 * Application.Current.Resources and drop the single-entry cache, while layout changes swap only
 * the layout dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    /// <summary>
    /// One instance serves both exported interfaces, so the map, the cache and the layout
    /// dictionaries below are state shared by every caller of either interface.
    /// </summary>
    [Export(typeof(IUiResourceManager), typeof(IOSCultureInfoProvider), IsSingleton = true)]
    public class UiResourceManager : UiAppearanceManagerBase, IUiResourceManager, IOSCultureInfoProvider, ILoggable
    {
        /// <summary>
        /// The sub-managers are only reached through .Value inside properties, Initialize and
        /// handlers, so constructing this class does not resolve them.
        /// </summary>
        private readonly Lazy<IUiCustomerManager> customerManager;
        private readonly Lazy<IUiLocaleManager> localeManager;
        private readonly Lazy<IUiBrandManager> brandManager;
        private readonly Lazy<IUiMarketManager> marketManager;
        private readonly Lazy<IUiStyleManager> styleManager;
        private readonly Lazy<IUiLayoutManager> layoutManager;
        private readonly Lazy<IApplicationResourcesProvider> applicationResourcesProvider;

        /// <summary>
        /// Single-entry cache for GetMergedResourceDictionary, holding the last arguments and their
        /// result; every change handler except the layout one sets it back to null.
        /// </summary>
        private ResourcesDictionaryCache resourcesDictionaryCache;

        /// <summary>
        /// Replaced on each GetAllResourceDictionaries call while the ModernView toggle is on;
        /// UpdateLayoutResourceDictionaries picks the current layout's dictionaries from it, and
        /// while it is null no layout dictionary is built.
        /// </summary>
        private List<ResourceDictionary> allLayoutResourceDictionaries;
        /// <summary>
        /// The wrapper currently merged into the application resources for the layout; it is kept
        /// so the next layout change can remove it and so resource rebuilds leave it merged.
        /// </summary>
        private ResourceDictionary currentLayoutResourceDictionary;

        // ReSharper disable once InconsistentNaming
        private readonly Lazy<ILogging<UiResourceManager>> logging;

        /// <summary>
        /// Assigned in Initialize; AddResources and AddLayoutResources dereference it, so resource
        /// building needs Initialize to have run first.
        /// </summary>
        private UiResourceMap resourceMap;

        /// <summary>
        /// Null when the optional logging import was not supplied, which is why every use in this
        /// class goes through ?.
        /// </summary>
        public ILogging Logging { get { return logging?.Value; } }

        [ImportingConstructor]
        public UiResourceManager(
            Lazy<IResourceDictionaryFactory> resourceDictionaryFactory,
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<IApplicationResourcesProvider> applicationResourcesProvider,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
            Lazy<IUiCustomerManager> customerManager,
            Lazy<IUiLocaleManager> localeManager,
            Lazy<IUiBrandManager> brandManager,
            Lazy<IUiMarketManager> marketManager,
            Lazy<IUiStyleManager> styleManager,
            Lazy<IUiLayoutManager> layoutManager,
            [Instance(IsOptional = true)] Lazy<ILogging<UiResourceManager>> logging = null)
            : base(resourceDictionaryFactory, commandCatalog, preferenceManager, eventAggregator, queryFeatureTogglesConfiguration)
        {
            this.logging = logging;
            this.customerManager = customerManager;
            this.localeManager = localeManager;
            this.brandManager = brandManager;
            this.marketManager = marketManager;
            this.styleManager = styleManager;
            this.layoutManager = layoutManager;
            this.applicationResourcesProvider = applicationResourcesProvider;
        }

        #region Implementation of IUiResourceManager

        /// <summary>
        /// These getters forward to the sub-managers on every read; nothing is cached in this
        /// class.
        /// </summary>
        public IList<UiResourceInfo> AvailableLocales
        {
            get { return localeManager.Value.AvailableLocales; }
        }

        public IList<UiResourceInfo> AvailableStyles
        {
            get { return styleManager.Value.AvailableStyles; }
        }

        public UiResourceInfo CurrentCustomer
        {
            get
            {
                return customerManager.Value.CurrentCustomer;
            }
        }

        public UiResourceInfo CurrentLocale
        {
            get
            {
                return localeManager.Value.CurrentLocale;
            }
        }

        public UiResourceInfo CurrentMarket
        {
            get
            {
                return marketManager.Value.CurrentMarket;
            }
        }

        public UiResourceInfo CurrentStyle
        {
            get
            {
                return styleManager.Value.CurrentStyle;
            }
        }
        public UiResourceInfo CurrentLayout
        {
            get
            {
                return layoutManager.Value.CurrentLayout;
            }
        }

        public UiResourceInfo CurrentBrand
        {
            get
            {
                return brandManager.Value.CurrentBrand;
            }
        }

        /// <summary>
        /// Snapshot of CultureInfo.CurrentCulture taken in Initialize; the locale change handler in
        /// this class does not refresh it or the two patterns below.
        /// </summary>
        public CultureInfo CultureInfo { get; private set; }
        public string ShortDatePattern { get; private set; }
        public string ShortTimePattern { get; private set; }

        public void Initialize(IReadOnlyList<string> resourceFiles)
        {
            CultureInfo = CultureInfo.CurrentCulture;
            ShortDatePattern = CultureInfo.DateTimeFormat.ShortDatePattern;
            ShortTimePattern = CultureInfo.DateTimeFormat.ShortTimePattern;

            // Load style first so we know what styles are available
            styleManager.Value.Initialize(resourceFiles);

            // Load locale second
            localeManager.Value.Initialize(resourceFiles);

            // Load brand, customer and market
            brandManager.Value.Initialize(resourceFiles);
            customerManager.Value.Initialize(resourceFiles);
            marketManager.Value.Initialize(resourceFiles);

            // Load layout
            layoutManager.Value.Initialize();
            // Built only after the sub-managers are initialized; an empty map returns before any
            // subscription, so later selection changes never rebuild the application resources.
            resourceMap = BuildResourceMap(resourceFiles);

            if (resourceMap == null || resourceMap.IsEmpty()) return;

            // SingleOrDefault throws if more than one path ends with that file name, and
            // AddResourceDll throws if the map already holds an equal "ModernView" key.
            if (FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.ModernView))
            {
                var modernViewDll = resourceFiles.SingleOrDefault(x => x.EndsWith("GenieStyleLibrary.ModernView.dll"));
                if (modernViewDll != null)
                {
                    resourceMap.AddResourceDll(new UiResourceQualifier("ModernView"), modernViewDll);
                }
            }

            // Subscribing last means no handler can run before resourceMap is built.
            SubscribeToEvent<UiCustomerChangedEvent>(OnCustomerChanged);
            SubscribeToEvent<UiLocaleChangedEvent>(OnLocaleChanged);
            SubscribeToEvent<UiMarketChangedEvent>(OnMarketChanged);
            SubscribeToEvent<UiStyleChangedEvent>(OnStyleChanged);
            SubscribeToEvent<UiLayoutChangedEvent>(OnLayoutChanged);
        }

        /// <summary>
        /// Null or empty paths and paths whose parsed qualifier is empty are skipped; two paths
        /// that parse to equal qualifiers make AddResourceDll throw.
        /// </summary>
        public static UiResourceMap BuildResourceMap(IReadOnlyList<string> resourceFiles)
        {
            var map= new UiResourceMap();
			
            foreach (var dll in resourceFiles)
            {
                if (string.IsNullOrEmpty(dll))
                {
                    continue;
                }

                var resourceInfo = new UiResourceQualifier(ParseDllName(dll));
                if (!resourceInfo.IsEmpty())
                {
                    map.AddResourceDll(resourceInfo, dll);
                }
            }
			
            return map;
        }

        /// <summary>
        /// The cache matches on the raw arguments, not on the values later filled in from the
        /// sub-managers. String.Compare treats two nulls as equal, so repeated null calls hit the
        /// cache until a change handler clears it. Example: a call with style "Dark" builds and
        /// caches a dictionary, and a following call with "DARK" and otherwise equal arguments
        /// returns that same instance because the comparison ignores case.
        /// </summary>
        public ResourceDictionary GetMergedResourceDictionary(bool includeStringsResourceDictionaries = true, string style = null, string market = null, string locale = null, string customer = null, string brand = null)
        {
            if (resourcesDictionaryCache != null
                && resourcesDictionaryCache.IncludeStringsResourceDictionaries == includeStringsResourceDictionaries
                && String.Compare(resourcesDictionaryCache.Style, style, StringComparison.OrdinalIgnoreCase) == 0
                && String.Compare(resourcesDictionaryCache.Market, market, StringComparison.OrdinalIgnoreCase) == 0
                && String.Compare(resourcesDictionaryCache.Locale, locale, StringComparison.OrdinalIgnoreCase) == 0
                && String.Compare(resourcesDictionaryCache.Customer, customer, StringComparison.OrdinalIgnoreCase) == 0
                && String.Compare(resourcesDictionaryCache.Brand, brand, StringComparison.OrdinalIgnoreCase) == 0
                && resourcesDictionaryCache.ResourceDictionary != null)
            {
                return resourcesDictionaryCache.ResourceDictionary;
            }

            // A fresh dictionary starts with no children, so the merge below only adds entries;
            // the cached result is then the shared instance returned to later matching calls.
            var resDictionary = new ResourceDictionary();

            var allResourceDictionaries = GetAllResourceDictionaries(includeStringsResourceDictionaries, style, market, locale, customer, brand);

            MergeResourceDictionariesIntoOne(resDictionary, allResourceDictionaries);
            // Only the last result is kept, so alternating between two argument sets rebuilds the
            // dictionary on each call.
            resourcesDictionaryCache = new ResourcesDictionaryCache(includeStringsResourceDictionaries, style, market, locale, customer, brand, resDictionary);
            return resDictionary;
        }

        /// <summary>
        /// Neither reads nor writes the cache, and passes forceLoadMainStyleResources as true, so
        /// the style, ModernView and style-plus-brand dictionaries are included, whereas
        /// GetMergedResourceDictionary goes through the public overload, which passes false.
        /// </summary>
        public ResourceDictionary GetMergedResourceDictionaryNoCache(bool includeStringsResourceDictionaries = true, string style = null, string market = null, string locale = null, string customer = null, string brand = null)
        {
            var result = new ResourceDictionary();

            var allResourceDictionaries = GetAllResourceDictionaries(true, //forceLoadMainStyleResources true since we are sure that there is new resorces.ModernView available
                includeStringsResourceDictionaries, style, market, locale, customer, brand);

            MergeResourceDictionariesIntoOne(result, allResourceDictionaries);

            return result;
        }

        /// <summary>
        /// With forceLoadMainStyleResources false, the returned list starts at the
        /// style-plus-locale dictionaries.
        /// </summary>
        public IReadOnlyCollection<ResourceDictionary> GetAllResourceDictionaries(bool includeStringsResourceDictionaries = true, string style = null, string market = null, string locale = null, string customer = null, string brand = null)
        {
            return GetAllResourceDictionaries(false, includeStringsResourceDictionaries, style, market, locale, customer, brand);///default forceLoadMainStyleResources value
        }

        private IReadOnlyCollection<ResourceDictionary> GetAllResourceDictionaries(bool forceLoadMainStyleResources, bool includeStringsResourceDictionaries = true, string style = null, string market = null, string locale = null, string customer = null, string brand = null)
        {
            // The sensor spans the whole build and is disposed just before the return.
            IPerformanceSensor loadResourceStopWatch = Logging?.CreatePerformanceSensor("UIPerformance:Resources_GetAllResourceDictionaries", null);
            // Null arguments take the current selections. Brand, customer and market go through
            // CleanId, so a missing id or "default" or "none" becomes "(ignore)"; style and locale
            // are not cleaned and can stay null. Example: a current brand id of "none" makes the
            // brand argument "(ignore)".
            if (style == null) style = styleManager.Value.CurrentStyle?.Id;
            if (brand == null) brand = CleanId(brandManager.Value.CurrentBrand?.Id);
            if (customer == null) customer = CleanId(customerManager.Value.CurrentCustomer?.Id);
            if (market == null) market = CleanId(marketManager.Value.CurrentMarket?.Id);
            if (locale == null)
            {
                var localeId = localeManager.Value.CurrentLocale?.Id;
                locale = localeId.IsDesignTimeLocale() ? localeId.CoerceDesignTimeLocaleToLoad() : localeId;
            }

            // WPF resolves duplicate keys across merged dictionaries in favour of the later one,
            // so entries added further down this list override earlier ones when merged in list
            // order; reordering these calls changes which value wins.
            var resources = new List<ResourceDictionary>();

            if (forceLoadMainStyleResources)
            {
                // Load strings specific to the style whether UseFlatResourceKeys is "true" or "false"
                AddResources(resources, new UiResourceQualifier(style), includeStringsResourceDictionaries);

                //We should always load "GenieStyleLibrary.ModernView" resources as the library will be used irrespective of the style chosen
                if (FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.ModernView))
                {
                    AddResources(resources, new UiResourceQualifier("ModernView"), includeStringsResourceDictionaries);
                }

                // Load common (not specific to a style) strings for the brand
                // [appearance]/[brand]
                AddResources(resources, new UiResourceQualifier(style, brand), includeStringsResourceDictionaries);
            }

            // Layout dictionaries are not part of the returned list; this only refreshes
            // allLayoutResourceDictionaries, from the ModernView DLL, for
            // UpdateLayoutResourceDictionaries to use.
            if (FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.ModernView))
            {
                using (Logging?.CreatePerformanceSensor("UIPerformance:Resources_AddLayoutResources", null))
                {
                    AddLayoutResources(new UiResourceQualifier(FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.ModernView) ? "ModernView" : style));
                }
            }

            // Load strings specific to the style and locale whether UseFlatResourceKeys is "true" or "false"
            AddResources(resources, new UiResourceQualifier(style, null, null, null, locale), includeStringsResourceDictionaries);

            // Load common (not specific to a style) locale strings
            // root/[locale]
            AddResources(resources, new UiResourceQualifier(null, null, null, null, locale), includeStringsResourceDictionaries);

            // Load common (not specific to a style) strings for the brand and locale
            // root/[locale]/[brand]
            AddResources(resources, new UiResourceQualifier(null, brand, null, null, locale), includeStringsResourceDictionaries);

            // Load strings specific to the style and market
            // [appearance]/[market]
            AddResources(resources, new UiResourceQualifier(style, null, null, market, null), includeStringsResourceDictionaries);

            // Load common (not specific to a style) strings for the market
            // root/[market]
            AddResources(resources, new UiResourceQualifier(null, null, null, market, null), includeStringsResourceDictionaries);

            // Load strings specific to the style, locale and market
            // root/[appearance]/[locale]/[market]
            AddResources(resources, new UiResourceQualifier(style, null, null, market, locale), includeStringsResourceDictionaries);

            // Load common (not specific to a style) locale and market strings
            // root/[locale]/[market]
            AddResources(resources, new UiResourceQualifier(null, null, null, market, locale), includeStringsResourceDictionaries);

            // Load string specific to the customer
            // [appearance]/[customer]
            AddResources(resources, new UiResourceQualifier(style, null, customer, null, null), includeStringsResourceDictionaries);

            // Load common (not specific to a style) strings for the customer
            // [customer]
            AddResources(resources, new UiResourceQualifier(null, null, customer, null, null), includeStringsResourceDictionaries);

            // Load strings specific to the style, language and customer
            // [appearance]/[customer]/[locale]
            AddResources(resources, new UiResourceQualifier(style, null, customer, null, locale), includeStringsResourceDictionaries);

            // Load common (not specific to a style) language for the GPL Customer
            // GPL/[locale]
            AddResources(resources, new UiResourceQualifier(null, null, "GPL", null, locale), includeStringsResourceDictionaries);

            // non-GPL customer specific: [customer]/[locale]
            if (customer != "GPL")
                AddResources(resources, new UiResourceQualifier(null, null, customer, null, locale), includeStringsResourceDictionaries);

            // Load string specific to the style, customer and market
            // [appearance]/[customer]/[market]
            AddResources(resources, new UiResourceQualifier(style, null, customer, market, null), includeStringsResourceDictionaries);

            // Load common (not specific to a style) strings for the customer and market
            // [customer]/[market]
            AddResources(resources, new UiResourceQualifier(null, null, customer, market, null), includeStringsResourceDictionaries);

            // Load strings specific to the style, language, customer and market
            // [appearance]/[customer]/[language]/[market]
            AddResources(resources, new UiResourceQualifier(style, null, customer, market, locale), includeStringsResourceDictionaries);

            // Load common (not specific to a style) strings for the customer, language and market
            // [customer]/[language]/[market]
            AddResources(resources, new UiResourceQualifier(null, null, customer, market, locale), includeStringsResourceDictionaries);

            // add the "system" string resource dictionary
            resources.Add(applicationResourcesProvider.Value.GetAllStrings());
            loadResourceStopWatch?.Dispose();
            return resources;
        }


        /// <summary>
        /// Customer, market and style changes pass the current locale as the previous one, so the
        /// published language event carries the same id in both fields.
        /// </summary>
        private void OnCustomerChanged(UiCustomerChangedEvent e)
        {
            UpdateResourceDictionaries(localeManager.Value.CurrentLocale.Id);
            // Cleared after the rebuild so the next GetMergedResourceDictionary call with null
            // arguments rebuilds against the new selections.
            resourcesDictionaryCache = null;
        }

        private void OnLocaleChanged(UiLocaleChangedEvent e)
        {
            // Only this handler passes a real previous locale, taken from the event, so
            // ApplicationLanguageChangedEvent reports the old and new language.
            UpdateResourceDictionaries(e.PreviousLocale);
            resourcesDictionaryCache = null;
        }

        private void OnMarketChanged(UiMarketChangedEvent e)
        {
            UpdateResourceDictionaries(localeManager.Value.CurrentLocale.Id);
            resourcesDictionaryCache = null;
        }

        private void OnStyleChanged(UiStyleChangedEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", "UiStyleChangedEvent+UiResourceManager"))
            {
                UpdateResourceDictionaries(localeManager.Value.CurrentLocale.Id);
                resourcesDictionaryCache = null;
            }
        }

        /// <summary>
        /// Does not clear resourcesDictionaryCache, because layout dictionaries are merged into the
        /// application resources separately and never into the cached dictionary.
        /// </summary>
        private void OnLayoutChanged(UiLayoutChangedEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", "UiLayoutChangedEvent+UiResourceManager"))
            {
                UpdateLayoutResourceDictionaries();
            }
        }
        
        #endregion


        /// <summary>
        /// Diffs the new list against the target's existing merged children instead of clearing
        /// them. Example: a target holding children with sources A and B, merged with a new list of
        /// B and C, ends as B then C: A is removed, B stays where it was, C is appended. Because
        /// kept children keep their position and new ones go to the end, the final order can differ
        /// from the list order.
        /// </summary>
        private void MergeResourceDictionariesIntoOne(ResourceDictionary singleResDictionary, IEnumerable<ResourceDictionary> resDictionariesToBeMerged)
        {
            try
            {
                var rdsToBeMerged = resDictionariesToBeMerged.ToList();
                var mergedStylesToAdd = new List<ResourceDictionary>();
                //it might have been merged already to the old style, we clean it up so to avoid conflict future merges
                var mergedStylesToRemove = new List<ResourceDictionary>(singleResDictionary.MergedDictionaries.Where(d => !(d.Source?.OriginalString?.EndsWith("MergedAllStyles.xaml") ?? false)));//keep the AllResourcesFile, which is now sharable and always merged
                if (!FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.ModernView))
                {
                    var modernViewResDict = singleResDictionary.MergedDictionaries.FirstOrDefault(d => d.Source?.OriginalString?.Contains("GenieStyleLibrary.ModernView;") ?? false); //if we are still using legacy resoucres
                    if (modernViewResDict != null) mergedStylesToRemove.Add(modernViewResDict);
                }
                // The current layout dictionary is taken out of the removal candidates, matched by
                // Source, so a resource rebuild leaves the layout merged; only
                // UpdateLayoutResourceDictionaries replaces it.
                var oldLayoutResourceToClear = mergedStylesToRemove.FirstOrDefault(x => x.Source == currentLayoutResourceDictionary?.Source);
                if (oldLayoutResourceToClear != null) mergedStylesToRemove.Remove(oldLayoutResourceToClear);

                foreach (var resourceDictionary in rdsToBeMerged)
                {
                    // Null dictionaries and those with neither keys nor merged children are
                    // skipped, so they are neither added nor used to keep an existing child.
                    if (resourceDictionary == null) continue;
                    if (resourceDictionary.Count == 0 && resourceDictionary.MergedDictionaries.Count == 0) continue;
                    // Children are matched by Source alone, so a new dictionary with the same
                    // Source as an existing child keeps that child and the new instance is not
                    // merged.
                    var existingChild = mergedStylesToRemove.SingleOrDefault(tr =>tr.Source == resourceDictionary.Source); 
                    if (existingChild != null)
                    {
                        mergedStylesToRemove.Remove(existingChild);
                    }
                    else
                    {
                        mergedStylesToAdd.Add(resourceDictionary);
                    }
                }

                // BeginInit batches the changes until EndInit; Clear removes only the target's own
                // keys, including those copied by an earlier flat-key pass, and leaves its merged
                // dictionaries alone.
                singleResDictionary.BeginInit();
                singleResDictionary.Clear();
                foreach (var resDictToBeRemoved in mergedStylesToRemove)
                {
                    singleResDictionary.MergedDictionaries.Remove(resDictToBeRemoved);
                }

                foreach (var resDictToBeAdded in mergedStylesToAdd)
                {
                    singleResDictionary.MergedDictionaries.Add(resDictToBeAdded);
                    // For flat resource keys the all-strings dictionary is also flattened into the
                    // target's own keys; the indexer overwrites an existing key, so the last
                    // flattened value wins.
                    if (UseFlatResources && resDictToBeAdded.Source.OriginalString.Contains(AllStringsFileName))
                    {
                        // For flat resource keys we want to directly add the Key/Value pairs to the ResourceDictionary
                        foreach (var (key, item) in GetAllLevelKeysFromResource(resDictToBeAdded))
                        {
                            if (singleResDictionary.Contains(key))
                            {
                                singleResDictionary[key] = item;
                            }
                            else
                            {
                                singleResDictionary.Add(key, item);
                            }
                        }
                    }
                }
            }
            finally
            {
                // In finally so the target leaves initialization mode even when the merge throws.
                singleResDictionary.EndInit();
            }
        }

        /// <summary>
        /// Flattens a dictionary depth-first: children's entries come before the dictionary's own,
        /// so its own entries overwrite them when the caller copies in order. The visited list is
        /// shared through the recursion and keyed by Source.OriginalString. Example: if R merges C1
        /// and C2 and both merge S, S's entries are collected under C1 and the visit under C2
        /// returns nothing.
        /// </summary>
        private static List<KeyValuePair<object, object>> GetAllLevelKeysFromResource(ResourceDictionary rootResDictionary, List<string> alreadyFlattedResources = null)
        {
            var resultantEntries = new List<KeyValuePair<object, object>>();
            var flattedResources = alreadyFlattedResources ?? new List<string>();
            if (flattedResources.Contains(rootResDictionary.Source.OriginalString)) return resultantEntries;
            foreach (var childDictionary in rootResDictionary.MergedDictionaries)
            {
                resultantEntries.AddRange(GetAllLevelKeysFromResource(childDictionary, flattedResources));
            }
            var keys = rootResDictionary.Keys.Cast<object>().Select(key => new KeyValuePair<object, object>(key, rootResDictionary[key])); //there could be direct entries inside this resource apart from the nested dictionaries
            resultantEntries.AddRange(keys);
            flattedResources.Add(rootResDictionary.Source.OriginalString);
            return resultantEntries;
        }
        
        /// <summary>
        /// Rebuilds the application resources from the current selections with the style-level
        /// dictionaries forced in, then publishes the language event on every call, whichever
        /// selection changed.
        /// </summary>
        private void UpdateResourceDictionaries(string previousLocale)
        {
            var allResourceDictionaries = GetAllResourceDictionaries(true, null, null, null, null, null);

            MergeResourceDictionariesIntoOne(System.Windows.Application.Current.Resources, allResourceDictionaries);

            PublishEvent(new ApplicationLanguageChangedEvent()
            {
                PreviousLanguage = previousLocale,
                CurrentLanguage = localeManager.Value.CurrentLocale?.Id
            });
        }

        /// <summary>
        /// The old layout wrapper is removed first; the new wrapper takes, from each layout
        /// dictionary, the single child whose source starts with the current layout id. If nothing
        /// matches, no layout dictionary is merged and the field still refers to the removed
        /// wrapper. If allLayoutResourceDictionaries is null, the ?. skips the whole chain and
        /// nothing is added.
        /// </summary>
        private void UpdateLayoutResourceDictionaries()
        {
            using (Logging?.CreatePerformanceSensor("UIPerformance:Resources_UpdateLayoutResourceDictionaries", null))
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(currentLayoutResourceDictionary);
                var newLayoutResourceDictionary = new ResourceDictionary();
                allLayoutResourceDictionaries
                    ?.Select(rd => rd.MergedDictionaries.SingleOrDefault(md => md.Source.OriginalString.StartsWith(layoutManager.Value.CurrentLayout.Id)))
                    .Where(rd => rd != null).ForEach(rd => newLayoutResourceDictionary.MergedDictionaries.Add(rd));

                if (newLayoutResourceDictionary.MergedDictionaries.Any())
                {
                    currentLayoutResourceDictionary = newLayoutResourceDictionary;
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(currentLayoutResourceDictionary);
                    Logging?.Info("New layout resource dictionary loaded");
                }
            }
        }

        /// <summary>
        /// Maps null, empty, "default" and "none" to the "(ignore)" sentinel; the checks are
        /// case-sensitive, so "Default" passes through unchanged.
        /// </summary>
        private static string CleanId(string id)
        {
            return string.IsNullOrEmpty(id) || id == "default" || id == "none" ? "(ignore)" : id;
        }

        /// <summary>
        /// Qualifiers with no style carry strings only: they are skipped when strings are excluded
        /// and otherwise loaded with the style-builder flag off. Styled qualifiers are flagged
        /// discardButKeepMerge when they are base or brand styles. GetResourceDll yields null when
        /// the map has no entry for the qualifier.
        /// </summary>
        private void AddResources(ICollection<ResourceDictionary> resourceDictionaries, UiResourceQualifier resourceKey, bool includeStringsResourceDictionaries)
        {
            var resourceDictionaryStyleBuilder= true;
            bool discardButKeepMerge = false;
            if (string.IsNullOrEmpty(resourceKey.Style))
            {
                if (!includeStringsResourceDictionaries)
                {
                    return;
                }

                resourceDictionaryStyleBuilder = false;
            }
            else
            {
                discardButKeepMerge = resourceKey.IsBaseStyle() || resourceKey.IsBrandStyle();
            }

            AddResourceDictionary(resourceDictionaries, resourceDictionaryStyleBuilder, discardButKeepMerge, resourceMap.GetResourceDll(resourceKey));
        }

        /// <summary>
        /// Replaces the list on every call, so only the dictionaries from the latest lookup remain
        /// available for layout switching.
        /// </summary>
        private void AddLayoutResources(UiResourceQualifier resourceKey)
        {
            allLayoutResourceDictionaries = new List<ResourceDictionary>();
            AddLayoutResourceDictionary(allLayoutResourceDictionaries, resourceMap.GetResourceDll(resourceKey));

            Logging?.Info("Layout resource dictionaries " + (allLayoutResourceDictionaries.Any() ? "loaded" : "not loaded"));
        }

        /// <summary>
        /// Immutable snapshot of one GetMergedResourceDictionary call's arguments and result; a new
        /// instance replaces it instead of it being updated.
        /// </summary>
        private class ResourcesDictionaryCache
        {
            public bool IncludeStringsResourceDictionaries { get; }
            public string Style { get; }
            public string Market { get; }
            public string Locale { get; }
            public string Customer { get; }
            public string Brand { get; }
            public ResourceDictionary ResourceDictionary { get; }

            public ResourcesDictionaryCache(bool includeStringsResourceDictionaries, string style, string market,
                string locale, string customer, string brand, ResourceDictionary resourceDictionary)
            {
                IncludeStringsResourceDictionaries = includeStringsResourceDictionaries;
                Style = style;
                Market = market;
                Locale = locale;
                Customer = customer;
                Brand = brand;
                ResourceDictionary = resourceDictionary;
            }
        }
    }

    /// <summary>
    /// Lookup from resource qualifier to DLL path, built by BuildResourceMap; key matching depends
    /// on UiResourceQualifier's equality.
    /// </summary>
    public class UiResourceMap
    {
        // Key is (resource) appearance, language (if independent of appearance), customer (if independent of appearance or language or not set), brand (if independent of appearance or language)
        private Dictionary<UiResourceQualifier, string> AllResources { get; } = new Dictionary<UiResourceQualifier,string>();

        public bool IsEmpty()
        {
            return AllResources.Keys.Count == 0;
        }

        public void AddResourceDll(UiResourceQualifier key, string dllName)
        {
            // Dictionary.Add throws ArgumentException when an equal key is already present, so
            // each qualifier maps to exactly one DLL.
            AllResources.Add(key, dllName);
        }

        public string GetResourceDll(UiResourceQualifier key)
        {
            // Returns null instead of throwing when no DLL is registered for the qualifier.
            return AllResources.TryGetValue(key, out var value) ? value : null;
        }
        
        public bool HasLocales()
        {
            // Style and locale checks use ==, so they are ordinal and case-sensitive, unlike the
            // case-insensitive cache comparison above.
            return AllResources.Keys.Any(k => k.Locale != null);
        }

        public bool ContainsLocale(string localeId)
        {
            return AllResources.Keys.Any(k => k.Locale == localeId);
        }

        public bool HasStyles()
        {
            return AllResources.Keys.Any(k => k.Style != null);
        }

        public bool ContainsStyle(string styleId)
        {
            return AllResources.Keys.Any(k => k.Style == styleId);
        }
    }
}
