/*
 * Exposes resource-key string lookups as exported singletons under two interfaces,
 * IPhoenixStringResolver and ILocalizationTextProvider. Every member hands the key straight to an
 * extension method on the string, so the lookup rules live in those extensions.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IPhoenixStringResolver), IsSingleton = true)]
    [Export(typeof(ILocalizationTextProvider), IsSingleton = true)]
    internal class PhoenixStringResolverWrapper : IPhoenixStringResolver, ILocalizationTextProvider
    {
        public string GetString(string resourceKey)
        {
            return resourceKey.GetString();
        }

        public string GetString(string resourceKey, string locale)
        {
            return resourceKey.GetString(locale);
        }

        public Func<string> GetStringResolver(string resourceKey)
        {
            return resourceKey.GetStringResolver();
        }

        public Func<string> GetStringResolver(string resourceKey, string locale)
        {
            return resourceKey.GetStringResolver(locale);
        }

        public bool TryGetString(string resourceKey, string locale, out string result)
        {
            return resourceKey.TryGetString(locale, out result);
        }

        public string GetBrandedString(string resourceKey)
        {
            return resourceKey.GetBrandedString();
        }

        /// <summary>
        /// This member is implemented explicitly, so callers reach it only through an
        /// ILocalizationTextProvider reference. It does the same lookup as the one-argument
        /// GetString.
        /// </summary>
        string ILocalizationTextProvider.GetText(string resourceKey)
        {
            return resourceKey.GetString();
        }

        bool ILocalizationTextProvider.TryGetText(string resourceKey, out string result)
        {
            // The locale argument is null because TryGetText takes no locale.
            return resourceKey.TryGetString(null, out result);
        }
    }
}
