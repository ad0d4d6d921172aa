/*
 * Loads the translated WPF string dictionary for the UI culture into the application's resources,
 * and reads strings and tray icons embedded in the assembly. Load picks a dictionary by culture
 * name from the compiled XAML entries of the assembly's first manifest resource, falls back to
 * en-GB, and merges the result into Application.Current, creating a WPF Application if needed.
 * GetStringResource looks up keys in those merged resources, and the icon helpers turn embedded
 * PNG files named after the company into Icon objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.UI
{
    internal class ResourceLoader
    {
        public void Load()
        {
            LoadStringResources();
        }

        private void LoadStringResources()
        {
            var languageResourceNames = GetResourceNames();
            var ietf = Thread.CurrentThread.CurrentUICulture.Name;
            var resourceName = GetLanguageResourceName(languageResourceNames, ietf);
            if (string.IsNullOrEmpty(resourceName))
            {
                resourceName = GetLanguageResourceName(languageResourceNames, System.Globalization.CultureInfo.CurrentUICulture.Name);
            }
            if (string.IsNullOrEmpty(resourceName))
            {
                // When neither lookup matches, en-GB is used and the culture name that failed is
                // logged.
                resourceName = GetLanguageResourceName(languageResourceNames, "en-GB");
                LogHandler.Instance.AddInformation("Using default language as '" + System.Globalization.CultureInfo.CurrentUICulture.Name + "' could not be loaded.");
                LogHandler.Instance.AddInformation("Using default language as '" + ietf + "' could not be loaded.");
            }

            // When the pack scheme is not yet known, a WPF Application is created. Constructing it
            // registers the scheme and sets Application.Current, which the URI and the merge below
            // both need.
            if (!UriParser.IsKnownScheme("pack"))
            {
                new Application();
            }
            var uri =
                @"pack://application:,,,/SoftwareUpdater;Component/" +
                resourceName;

            var resDict = new ResourceDictionary();
            resDict.Source = new Uri(uri);
            Application.Current.Resources.MergedDictionaries.Add(resDict);
        }


        private static string GetLanguageResourceName(IEnumerable<string> languageResourceNames, string ietfToFind)
        {
            // Matches the culture name between slashes, ignoring case, so "de-DE" matches
            // ".../de-de/..." but not ".../de/...". No match gives null, and more than one match
            // makes SingleOrDefault throw.
            return (languageResourceNames.Where(resName => resName.ToUpperInvariant().Contains("/" + ietfToFind.ToUpperInvariant() + "/")).SingleOrDefault());
        }


        protected string[] GetResourceNames()
        {
            var myAssembly = GetType().Assembly;
            // Only the first manifest resource is read as a resource set, and First throws if the
            // assembly has none.
            var resName = myAssembly.GetManifestResourceNames().First();
            using (var resReader = new ResourceReader(myAssembly.GetManifestResourceStream(resName)))
            {
                return resReader.Cast<DictionaryEntry>().
                    Select(entry => (string)entry.Key).
                    Select(name => name.Replace("baml", "xaml")).ToArray().
                    Where(name => name.ToUpperInvariant().Contains("/TRANSLATEDSTRINGS/")).ToArray();
            }

        }


        public static Icon GetAttentionIcon()
        {
            return GetIconResource("TrayIcon_Attention");
        }

        public static Icon GetIdleIcon()
        {
            return GetIconResource("TrayIcon_Idle");
        }

        public static List<Icon> GetAnimationIcons()
        {
            return FindIconResource(Config.CompanyNameWithoutSpace + ".TrayIcon_Working").ToList();
        }

        public static string GetStringResource(string resourceKey)
        {
            try
            {
                // A missing key throws ResourceReferenceKeyNotFoundException. It is logged and
                // turned into a placeholder text, so the UI still shows something.
                return (string)Application.Current.FindResource(resourceKey);
            }
            catch (ResourceReferenceKeyNotFoundException ex)
            {
                LogHandler.Instance.AddError(LogLevel.ApplicationError, "Translated string missing.", ex);
                return "*missing string*";
            }
        }

        public static Icon GetIconResource(string resourceKey)
        {
            // For example, the key "TrayIcon_Idle" reads
            // "Galmeria.Genesis.SoftwareUpdater.UI.Resources.<company>.TrayIcon_Idle.png", with
            // the company name written without spaces.
            var iconLocation = $"Galmeria.Genesis.SoftwareUpdater.UI.Resources.{Config.CompanyNameWithoutSpace}.{resourceKey}.png";
            using (Stream stream = typeof(ResourceLoader).Assembly.GetManifestResourceStream(
                iconLocation))
            {
                Bitmap bm = new Bitmap(stream);
                // The PNG is turned into a native icon handle before the stream is disposed.
                return Icon.FromHandle(bm.GetHicon());
            }
        }

        private static IEnumerable<Icon> FindIconResource(string searchTerm)
        {
            Assembly assembly = typeof(ResourceLoader).Assembly;

            // Takes every embedded resource whose name contains the search term, in ascending name
            // order, so animation frames come out in the order of their resource names.
            IOrderedEnumerable<string> sorted =
                from r in assembly.GetManifestResourceNames()
                where r.Contains(searchTerm)
                orderby r ascending
                select r;

            // A lazy iterator that decodes each frame only when it is enumerated;
            // GetAnimationIcons decodes all of them through ToList.
            foreach (string resourceName in sorted)
            {
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    Bitmap bm = new Bitmap(stream);
                    IntPtr icon = bm.GetHicon();
                    yield return Icon.FromHandle(icon);
                }
            }
        }
    }
}
