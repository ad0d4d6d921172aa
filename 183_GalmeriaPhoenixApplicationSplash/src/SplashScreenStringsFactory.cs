using System;
using System.Globalization;
using System.Windows;

namespace Galmeria.Phoenix.Application.SplashScreenBase
{
    /// <summary>
    /// Returns strings based on the given resource assembly and the path to the string library file.
    /// </summary>
    public class SplashScreenStringsFactory
    {
        /// <summary>
        /// A pack-style relative URI into the named assembly. For example, the assembly name "X"
        /// gives "/X;component/Resources/AllStrings.xaml".
        /// </summary>
        private const string StringLibraryUriFormat = @"/{0};component/Resources/AllStrings.xaml";
        private ResourceDictionary stringResources;
        
        /// <summary>
        /// Initializes the SplashScreenStringFactory.
        /// </summary>
        /// <param name="resourcesAssemblyName">Assembly where the library file resides.</param>
        public SplashScreenStringsFactory(string resourcesAssemblyName)
        {
            InitializeDisplayStrings(resourcesAssemblyName);
        }

        private void InitializeDisplayStrings(string resourcesAssemblyName)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, StringLibraryUriFormat, resourcesAssemblyName), UriKind.Relative);
            // Setting Source loads the dictionary at once, so an unknown assembly or a missing
            // file makes the constructor throw.
            stringResources = new ResourceDictionary
            {
                Source = uri
            };
        }

        /// <summary>
        /// Gets the string from the resource library.
        /// Returns a value in the form '?key?' in case the requested key cannot be found.
        /// </summary>
        public string GetString(string key)
        {
            try
            {
                if (stringResources != null && stringResources.Contains(key))
                {
                    // A key whose value is not a string returns null, not the "?key?" form.
                    return stringResources[key] as string;
                }
                
                return "?" + key + "?";
            }
            catch
            {
                // Any failure during lookup returns null, so callers must handle null as well as
                // "?key?".
                return null;
            }
        }

        /// <summary>
        /// Gets the string from the resource library based on Phoenix language.
        /// Returns a value in the form '?key?' in case the requested key cannot be found.
        /// </summary>
        public string GetString(string key, string language)
        {
            // The language variant key is "key.language". For example, "Title" with "de" looks up
            // "Title.de" first and then falls back to plain "Title".
            var expectedKey = key + "." + language;
            try
            {
                if (stringResources != null && stringResources.Contains(expectedKey))
                {
                    return stringResources[expectedKey] as string;
                }
                return GetString(key);
            }
            catch
            {
                return null;
            }
        }
    }
}
