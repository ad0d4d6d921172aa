/*
 * Picks and applies the UI locale: it builds the locale list from resource file names, chooses a
 * starting locale through a chain of fallbacks, and sets the current thread's culture and UI
 * culture to match. Initialize must run first, since it fills AvailableLocales and registers the
 * UiSetLocale command. That command's handler later switches locale and writes the choice to the
 * Shell/Locale preference. For non-design-time locales it also writes the choice to the app
 * configuration, then publishes a UiLocaleChangedEvent. Display names come from CultureInfo,
 * falling back to the raw id when the runtime does not know the culture.
 */
using System.Globalization;
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Shell;

[Export(typeof(IUiLocaleManager), IsSingleton = true)]
public class UiLocaleManager : UiAppearanceManagerBase, IUiLocaleManager, ILoggable
{
    public ILogging Logging => _logging?.Value;

    private readonly Lazy<IAppConfiguration> _appConfiguration;
    private readonly Lazy<ILogging<UiLocaleManager>> _logging;

    /// <summary>
    /// Preference key under which ExecuteSetLocale stores the chosen locale id and Initialize reads
    /// it back on the next start.
    /// </summary>
    private readonly PreferencePath _localePreferencePath = new()
    {
        Category = "Shell", 
        Element = "Locale"
    };

    [ImportingConstructor]
    internal UiLocaleManager(
        Lazy<IResourceDictionaryFactory> resourceDictionaryFactory, 
        Lazy<ICommandCatalog> commandCatalog,
        Lazy<IPreferenceManager> preferenceManager, 
        Lazy<IEventAggregator> eventAggregator,
        Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
        Lazy<IAppConfiguration> appConfiguration,
        [Instance(IsOptional = true)] Lazy<ILogging<UiLocaleManager>> logging = null)
        : base(resourceDictionaryFactory, commandCatalog, preferenceManager, eventAggregator, queryFeatureTogglesConfiguration)
    {
        // May be null because the logger import is optional; Logging then returns null.
        _logging = logging;

        _appConfiguration = appConfiguration;
    }
        

    public IList<UiResourceInfo> AvailableLocales { get; private set; }

    public UiResourceInfo CurrentLocale { get; private set; }

    public void Initialize(IReadOnlyList<string> resourceFiles)
    {
        AvailableLocales = DiscoverAvailableResources(resourceFiles);
            
        // Fallback order for the starting locale: stored preference, configured default, the
        // DesignTime locale, the first id starting with "en" in any case, then the first
        // discovered locale. Each step runs only while CurrentLocale is still null.
        string preferenceLocale = GetPreference<string>(_localePreferencePath);
        if (!string.IsNullOrEmpty(preferenceLocale))
            CurrentLocale = AvailableLocales.FirstOrDefault(c => c.Id == preferenceLocale);
        if (CurrentLocale == null)
        {
            string defaultLocale = _appConfiguration.Value.DefaultLocale;
            CurrentLocale = AvailableLocales.FirstOrDefault(c => c.Id == defaultLocale);
        }

        var designTimeLocale = AvailableLocales.FirstOrDefault(l => l.Id == "DesignTime");
            
        if (CurrentLocale == null)
        {
            CurrentLocale = designTimeLocale;
        }

        // Do not look for "en" starting string when the current locale shall be DesignTime locale explicitly
        if (CurrentLocale == null)
        {
            CurrentLocale =
                AvailableLocales.FirstOrDefault(
                    c => c.Id.StartsWith("en", StringComparison.InvariantCultureIgnoreCase));
        }

        if (CurrentLocale == null)
            CurrentLocale = AvailableLocales.FirstOrDefault();

        // Create artificial locales as copies of DesignTime locale 
        if (designTimeLocale != null)
        {
            // These are appended after the starting locale is chosen, so a stored preference
            // naming one of them is not matched at startup and falls through to the later steps.
            DesignTimeStringExtensions.CreateAdditionalDesignTimeLocales().ForEach(dt =>
            {
                AvailableLocales.Add(dt);
            });
        }


        RegisterCommand(new UICommand<UiResourceInfo>(ExecuteSetLocale, CanExecuteSetLocale) { Id = "UiSetLocale" });

        // If no locale was found, CurrentLocale stays null and SetLocale returns without changing
        // any culture.
        SetLocale(CurrentLocale);
    }

    public override string GetResourceId(string dllName)
    {
        // For this manager the resource id is the locale part of the parsed file name.
        UiResourceQualifier qualifier = new UiResourceQualifier(ParseDllName(dllName));
        return qualifier.Locale;
    }

    public override string GetDisplayName(string resourceId)
    {
        try
        {
            // Null is passed straight through; otherwise the culture's name in its own language is
            // shown, for example "Deutsch" for "de".
            return resourceId == null ? resourceId : new CultureInfo(resourceId).NativeName;
        }
        catch (CultureNotFoundException e)
        {
            // An id the runtime does not recognise is logged and then returned as the raw id
            // below.
            this.Log().Warn("Assembly display name", e);
        }

        return resourceId;
    }

    public override IList<UiResourceInfo> DiscoverAvailableResources(IReadOnlyList<string> dllNames)
    {
        var infos = new List<UiResourceInfo>();
        // Null or empty input gives an empty list rather than null.
        if (dllNames.IsNullOrEmpty())
            return infos;

        List<string> customerSpecificLocales = new();

        foreach (string dllName in dllNames)
        {
            UiResourceQualifier qualifier = new UiResourceQualifier(ParseDllName(dllName));

            string localeId = null;
            // Any file carrying a customer qualifier and a locale marks that locale as
            // customer-specific, whatever its other qualifiers are.
            if (!string.IsNullOrEmpty(qualifier.Customer) && !string.IsNullOrWhiteSpace(qualifier.Locale) && !customerSpecificLocales.Contains(qualifier.Locale))
                customerSpecificLocales.Add(qualifier.Locale);
            // Only files with no style, customer or market qualifier define a locale entry; the
            // others leave localeId null and are skipped.
            if (string.IsNullOrEmpty(qualifier.Style) && string.IsNullOrEmpty(qualifier.Customer) && string.IsNullOrEmpty(qualifier.Market))
                localeId = qualifier.Locale;
                    
            // Finish with valid localeId only    
            if (localeId != null && infos.All(r => r.Id != localeId))
            {
                string displayName = GetDisplayName(localeId);
                // The first file for a given locale id wins; later files with the same id are
                // ignored.
                var info = new UiResourceInfo(localeId, displayName, dllName, false);
                infos.Add(info);
            }
        }

            
        // When any customer-specific locale exists, the list is narrowed to those ids. For
        // example, plain files for de and fr plus a customer file for de yield only de, and a
        // customer locale without a plain file of its own adds nothing.
        if (customerSpecificLocales.Count == 0)
            return infos;
        return infos.Where(c => customerSpecificLocales.Contains(c.Id)).ToList();
    }

    private void ExecuteSetLocale(UiResourceInfo localeInfo)
    {
        if (string.IsNullOrEmpty(localeInfo?.Id))
            return;

        // The argument is matched by id against the discovered list, so an unknown id is ignored.
        // Re-selecting the current locale is also a no-op, so no event is published.
        var availableLocale = AvailableLocales.SingleOrDefault(c => c.Id == localeInfo.Id);

        if (availableLocale == null || CurrentLocale == availableLocale) 
            return;
        var previousLocale = CurrentLocale;

        CurrentLocale = availableLocale;

        SetLocale(availableLocale);

        // Design-time locales are kept out of the app configuration but are still stored as the
        // user preference below.
        if (!availableLocale.Id.IsDesignTimeLocale())
        {
            _appConfiguration.Value.SetLocale(availableLocale.Id);
        }
            
        SetPreference(_localePreferencePath, availableLocale.Id);

        PublishEvent(new UiLocaleChangedEvent(previousLocale.Id, CurrentLocale.Id));
    }

    private static bool CanExecuteSetLocale(UiResourceInfo localeInfo)
    {
        // Only an id is required; whether it is available is checked when the command runs.
        return !string.IsNullOrEmpty(localeInfo?.Id);
    }


    private static void SetLocale(UiResourceInfo locale)
    {
        if (locale == null)
            return;
            
        CultureInfo culture;
        if (locale.Id == "UiTestLanguage")
        {
            culture = new CultureInfo("en-TC");
        }
        else if (locale.Id.IsDesignTimeLocale())
        {
            culture = new CultureInfo("en-TT");
        }
        else
        {
            // Other ids go straight to CultureInfo; unlike in GetDisplayName, no
            // CultureNotFoundException is caught here.
            culture = new CultureInfo(locale.Id);
        }

        // Let culture use keyboard rules. This value is used only for number formatting (i.e. in TextBox)
        culture.NumberFormat.NegativeSign = "-";

        // Both the formatting culture and the resource lookup culture are set, and only for the
        // calling thread; other threads keep their own culture.
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
    }
}
