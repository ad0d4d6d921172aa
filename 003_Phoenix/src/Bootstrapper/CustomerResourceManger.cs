namespace Phoenix.Bootstrapper
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Windows;
    using System.Windows.Resources;
    using System.Threading;
    using Phoenix.BrandBootstrapper;

    /// <summary>   Customer resource manger.  </summary>
    public class CustomerResourceManger
    {
        /// <summary>   Query if 'resList' Resource exists.  </summary>
        /// <param name="resList">     List of resources contained in the assembly  </param>
        /// <param name="resourcePath">  Full pathname of the resource file  </param>
        /// <returns>   true if it succeeds, false if it fails.  </returns>
        public static bool ResourceExists(IEnumerable<string> resList, string resourcePath)
        {
            // The list returned contains the .baml extension, not the .xaml
            resourcePath = resourcePath.Replace(".xaml", ".baml");
            // This is a substring match on the lowercased .g resource keys, so a shorter path can
            // also match a longer key that contains it.
            return resList.Any(key => key.IndexOf(resourcePath, StringComparison.InvariantCultureIgnoreCase) >= 0);
        }

        /// <summary>   Gets resource paths.  </summary>
        ///               <param name="assembly"> The resource assembly</param>
        /// <returns>   An enumerator that allows foreach to be used to process resource paths in this
        ///             collection.
        ///             </returns>
        public static IEnumerable<string> GetResourcePaths(Assembly assembly)
        {
            // The current thread culture chooses the resource set. With tryParents true, the
            // neutral resources serve when no culture-specific set exists.
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            string resourceName = assembly.GetName().Name + ".g";

            ResourceManager resourceManager = new ResourceManager(resourceName, assembly);

            try
            {
                ResourceSet resourceSet = resourceManager.GetResourceSet(ci, true, true);

                // This is an iterator. The ResourceManager is released only when enumeration
                // finishes or the enumerator is disposed, and each enumeration creates a new
                // manager.
                foreach (DictionaryEntry resource in resourceSet)
                {
                        yield return (string)resource.Key;
                }
            }
            finally
            {
                resourceManager.ReleaseAllResources();
            }
        }

        public static void LoadResources(string language, string defaultLanguage, string customer)
        {
            // The assembly is set only when no resource assembly is assigned yet, so relative pack
            // URIs resolve against the bootstrapper assembly.
            Application.ResourceAssembly = Application.ResourceAssembly ?? typeof(FittingBA).Assembly;
            IEnumerable<string> resList = CustomerResourceManger.GetResourcePaths(Application.ResourceAssembly);

            // Order matters. Later merged dictionaries override earlier keys, so the
            // customer-specific strings of the selected language win over defaults. Missing files
            // are skipped.
            List<string> resourcesToBeLoaded = new List<string>();
            resourcesToBeLoaded.Add("resources/styles/allstyles.xaml");
            resourcesToBeLoaded.Add("resources/styles/" + customer + "allstyles.xaml");
            resourcesToBeLoaded.Add("resources/stringlibraries/" + defaultLanguage + "/allstrings.xaml");
            resourcesToBeLoaded.Add("resources/stringlibraries/" + language + "/allstrings.xaml");
            resourcesToBeLoaded.Add("resources/stringlibraries/" + defaultLanguage + "/" + customer + "allstrings.xaml");
            resourcesToBeLoaded.Add("resources/stringlibraries/" + language + "/" + customer + "allstrings.xaml");

            foreach (string resourcePath in resourcesToBeLoaded)
            {
                if (CustomerResourceManger.ResourceExists(resList, resourcePath))
                {
                    // The cast yields null if the XAML root is not a ResourceDictionary, and null
                    // is then added to MergedDictionaries.
                    ResourceDictionary res = System.Windows.Application.LoadComponent(new Uri(resourcePath, UriKind.Relative)) as ResourceDictionary;
                    System.Windows.Application.Current.Resources.BeginInit();
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(res);
                    System.Windows.Application.Current.Resources.EndInit();
                }
            }
        }
    }
}
