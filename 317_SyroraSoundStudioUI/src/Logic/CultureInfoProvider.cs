/*
 * Supplies the cultures the application offers. UI cultures come from a fixed list and content
 * cultures from the culture names the package resource manager reports. Both lists are built
 * lazily on first use and then cached. The default-culture properties pick from these lists
 * through GetDefaultCultureFromInstalledOnes, and GetInstalledCultures merges the two.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Logic
{
    [Component(Lifecycle.Singleton, Ownership.External)]
    public partial class CultureInfoProvider : ICultureInfoProvider
    {
        /// <summary>
        /// One logger instance is shared by all instances of the provider.
        /// </summary>
        private static readonly Logger<CultureInfoProvider> Logger = new NLogLogger<CultureInfoProvider>();

        /// <summary>
        /// This is created in the constructor because its loader captures the manager parameter,
        /// which a field initializer cannot reach.
        /// </summary>
        private readonly Lazy<CultureInfo[]> installedContentCultures;
        private readonly Lazy<CultureInfo[]> installedUICultures = new Lazy<CultureInfo[]>(LoadInstalledCultures);

        public CultureInfoProvider(IPackageResourceManager manager)
        {
            Logger.Debug($"{nameof(CultureInfoProvider)} constructor", $"Constructor of {nameof(CultureInfoProvider)} called.");
            installedContentCultures = new Lazy<CultureInfo[]>(() => LoadInstalledContentCultures(manager));
        }

        public CultureInfo DefaultUICulture
        {
            // The selection runs again on every read, but the list it reads is cached.
            get { return this.GetDefaultCultureFromInstalledOnes(this.installedUICultures.Value); } 
        }

        public CultureInfo DefaultContentCulture
        {
            get { return this.GetDefaultCultureFromInstalledOnes(this.installedContentCultures.Value); }
        }

        public IEnumerable<CultureInfo> GetInstalledCultures()
        {
            // Union drops duplicates, so a culture such as en-US in both lists appears once. UI
            // cultures come first.
            return this.GetInstalledUICultures().Union(this.GetInstalledContentCultures());
        }

        public IEnumerable<CultureInfo> GetInstalledUICultures()
        {
            return this.installedUICultures.Value;
        }

        public IEnumerable<CultureInfo> GetInstalledContentCultures()
        {
            return this.installedContentCultures.Value;
        }

        private static CultureInfo[] LoadInstalledContentCultures(IPackageResourceManager manager)
        {
            // A name that GetCultureInfo rejects becomes null and is filtered out, so unrecognized
            // names are skipped instead of failing the whole load.
            return manager.AvailableCultures
                .Select(s =>
                {
                    try
                    {
                        return CultureInfo.GetCultureInfo(s); // e.g. en-US
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                })
                .Where(s => s != null)
                .ToArray();
        }

        /// <summary>
        /// This is the fixed UI culture list of 20 entries, kept in this order.
        /// </summary>
        private static CultureInfo[] LoadInstalledCultures()
        {
            return new[]
            {
                new CultureInfo("en-US"),
                new CultureInfo("en-GB"),
                new CultureInfo("de-DE"),
                new CultureInfo("nl-NL"),
                new CultureInfo("fr-FR"),
                new CultureInfo("ja-JP"),
                new CultureInfo("ko-KR"),
                new CultureInfo("it-IT"),
                new CultureInfo("es-ES"),   // Spain. es-ES
                new CultureInfo("da-DK"),
                new CultureInfo("sv-SE"),
                new CultureInfo("cs-CZ"),
                new CultureInfo("hu-HU"),
                new CultureInfo("pl-PL"),
                new CultureInfo("ro-RO"),
                new CultureInfo("ru-RU"),
                new CultureInfo("nb-NO"),
                new CultureInfo("pt-BR"),
                new CultureInfo("zh-CN"),
                new CultureInfo("zh-TW")
            };
        }
    }
}
