/*
 * Registers views and their view-models in a DryIoc container and keeps two process-wide lookup
 * tables: one from view-model type to view type, and one from a tab key string to a view type. The
 * Get methods use these tables to resolve a view later through Application.Current. A view can
 * only be found after its Register call has run, and the first view registered for a view-model or
 * key is the one kept.
 */
using System.Collections.Concurrent;
using DryIoc;

namespace Syrora.OneApp.Lib.UI.Navigation.Extensions;

public static class RegistratorViewExtensions
{
    /// <summary>
    /// Static and concurrent, so every container and thread shares one table keyed by view-model
    /// type.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Type> ViewViewModelMappings = new ConcurrentDictionary<Type, Type>();
    /// <summary>
    /// Maps a tab key to its view type; filled by RegisterTab and read by GetTab.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Type> TabMappings = new ConcurrentDictionary<string, Type>();


    public static void RegisterPage<TPage, TViewModel>(this IRegistrator registrator, IReuse? reuse = null)
        where TPage : Page
        where TViewModel : class
    {
        RegisterViewOfType<TPage, TViewModel>(registrator, reuse);
    }

    public static void RegisterView<TView, TViewModel>(this IRegistrator registrator, IReuse? reuse = null)
        where TView : View
        where TViewModel : class
    {
        RegisterViewOfType<TView, TViewModel>(registrator, reuse);
    }


    public static Page GetPage<TViewModel>()
    {
        return GetViewOfType<Page, TViewModel>();
    }
    
    public static void RegisterTab<TView, TViewModel>(this IRegistrator registrator, string tabKey)
    {
        registrator.Register<TView>();
        registrator.Register<TViewModel>();

        // The first view registered for a key wins; later ones still reach the container but are
        // never returned by GetTab.
        if (!TabMappings.ContainsKey(tabKey))
        {
            TabMappings[tabKey] = typeof(TView);
        }
    }
    
    public static View GetTab(this string tabKey)
    {
        if (TabMappings.TryGetValue(tabKey, out var viewType))
        {
            // Throws the same exception if the resolved service is not a View.
            if (Application.Current.ResolveService(viewType) is View view)
            {
                return view;
            }
        }

        throw new InvalidOperationException("No view registered for given view-model.");
    }
    
    private static void RegisterViewOfType<TViewType, TViewModel>(IRegistrator registrator, IReuse? reuse = null)
        where TViewType : class
        where TViewModel : class
    {
        // With no reuse given, views are transient, so each lookup builds a new page.
        if (reuse == null)
        {
            reuse = Reuse.Transient;
        }

        registrator.Register<TViewType>(reuse);
        // A second view bound to an already registered view-model throws here, before the mapping
        // below is touched.
        registrator.Register<TViewModel>(ifAlreadyRegistered: IfAlreadyRegistered.Throw);

        if (!ViewViewModelMappings.ContainsKey(typeof(TViewModel)))
        {
            ViewViewModelMappings[typeof(TViewModel)] = typeof(TViewType);
        }
    }

    private static T GetViewOfType<T, TViewModel>()
        where T : class
    {
        try
        {
            if (ViewViewModelMappings.TryGetValue(typeof(TViewModel), out var pageType))
            {
                return Application.Current.ResolveService<T>(pageType);
            }

            throw new InvalidOperationException("No view registered for given view-model.");
        }
        catch (Exception e)
        {
            // Writes the error to the console and rethrows it unchanged.
            Console.WriteLine(e);
            throw;
        }
    }
}
