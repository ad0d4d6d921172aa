using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provider of the mail template preferences.
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class MailPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Element name templates for the localized mail title and body.
        /// </summary>
        public const string MailTitleTemplate = "Title.{0}";
        /// <summary>
        /// Both templates take a locale Id, so the locale "en" yields the element names "Title.en"
        /// and "Body.en".
        /// </summary>
        public const string MailBodyTemplate = "Body.{0}";

        private readonly Lazy<IUiResourceManager> resourceManager;
        /// <summary>
        /// This list is filled lazily on first access. Afterwards it holds two entries per
        /// available locale, one title and one body.
        /// </summary>
        private readonly List<string> validKeys = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MailPreferenceProvider"/> class.
        /// </summary>
        /// <param name="resourceManager">The resource manager</param>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public MailPreferenceProvider(Lazy<IUiResourceManager> resourceManager, Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            this.resourceManager = resourceManager;
            Category = "Mail";
        }

        /// <summary>
        /// Used to retrieve a preference value from the storage
        /// </summary>
        /// <param name="path">The preference path to retrieve.</param>
        /// <param name="type">The type of the preference that is being requested.</param>
        /// <returns>The preference retrieved from the persisted storage.</returns>
        public override object GetPreference(PreferencePath path, Type type)
        {
            // The keys are built on first use rather than in the constructor, so the resource
            // manager is resolved only when needed. If no locales exist, the list stays empty and
            // this check runs again on every call.
            if (!validKeys.Any())
            {
                InitKeys();
            }

            // Only the title and body elements of a known locale are read here. Any other element
            // goes to the base provider.
            if (validKeys.Contains(path.Element))
            {
                // Mail texts are always read as strings from the transient scope, whatever type
                // the caller asks for.
                return PreferencePersister.LoadValue<string>(path, StorageScope.Transient);
            }

            return base.GetPreference(path, type);
        }


        /// <summary>
        /// Used to set a preference value in the local storage
        /// </summary>
        /// <typeparam name="T">The type of the preference value being set.</typeparam>
        /// <param name="path">The path of the preference being set.</param>
        /// <param name="value">The preference value being set.</param>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            if (!validKeys.Any())
            {
                InitKeys();
            }

            if (validKeys.Contains(path.Element))
            {
                PreferencePersister.SaveValue(path, value, StorageScope.Transient);
            }

            base.SetPreference(path, value);
        }

        /// <summary>
        /// Builds the valid element names from the resource manager's locales. It adds to the list
        /// without clearing it, so it relies on the callers' empty-list check to run only once.
        /// </summary>
        private void InitKeys()
        {
            foreach(var loc in resourceManager.Value.AvailableLocales)
            {
                // Invariant culture keeps the key format independent of the current UI culture.
                validKeys.Add(string.Format(CultureInfo.InvariantCulture, MailTitleTemplate, loc.Id));
                validKeys.Add(string.Format(CultureInfo.InvariantCulture, MailBodyTemplate, loc.Id));
            }
        }
    }
}
