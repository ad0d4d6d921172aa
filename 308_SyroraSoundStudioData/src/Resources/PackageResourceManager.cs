/*
 * Singleton that hands out per-list resource providers and keeps every localized string they
 * create, split into a UI set and a content set. It subscribes to the culture manager's two change
 * events at construction, and on each event tells every registered RelayLocalized in the matching
 * set to refresh. It also reports a fixed list of fifteen culture names as the available cultures.
 */
namespace Syrora.SoundStudio.Data.Resources
{
    using System.Collections.Generic;
    using Localization;
    using Model.Resources;
    using Registration;
    using Weakly;

    [Component(Lifecycle.Singleton, Ownership.Internal, typeof(IPackageResourceManager), typeof(ILocalizedResourceProvider))]
    internal sealed class PackageResourceManager : ILocalizedResourceProvider, IPackageResourceManager
    {
        private readonly ICurrentCultureManager cultures;
        private readonly IList<string> knownCultures;
        /// <summary>
        /// ListResourceProvider adds to these two collections through the properties below; they
        /// are the only link between a created string and later culture changes.
        /// </summary>
        private readonly WeakCollection<RelayLocalized<string>> uiResources = new WeakCollection<RelayLocalized<string>>();
        private readonly WeakCollection<RelayLocalized<string>> contentResources = new WeakCollection<RelayLocalized<string>>();

        public PackageResourceManager(ICurrentCultureManager cultures)
        {
            this.cultures = cultures;
            this.cultures.UiCultureChanged += OnUiCultureChanged;
            this.cultures.ContentCultureChanged += OnContentCultureChanged;
            
            this.knownCultures = new[]
                        {
                            "en-US",
                            "en-GB",
                            "de-DE",
                            "nl-NL",
                            "fr-FR",
                            "ja-JP",
                            "ko-KR",
                            "it-IT",
                            "es-ES",
                            "da-DK",
                            "sv-SE",
                            "ru-RU",
                            "pt-BR",
                            "pl-PL",
                            "zh"
                        };
        }

        public WeakCollection<RelayLocalized<string>> UiResources => uiResources;

        public WeakCollection<RelayLocalized<string>> ContentResources => contentResources;

        public IEnumerable<string> AvailableCultures => knownCultures;
        
        public IListResourceProvider GetProviderForList(IEnumerable<ResourceModel> resources)
        {
            // Each call builds a new provider that regroups the given resources and shares this
            // manager's collections and culture manager.
            return new ListResourceProvider(this, cultures, resources);
        }

        private void OnUiCultureChanged(object sender = null, System.EventArgs e = null)
        {
            // Only the UI set is refreshed here, so content strings keep their value until the
            // content culture changes.
            uiResources.ForEach(x => x.OnCultureChanged());
        }

        private void OnContentCultureChanged(object sender = null, System.EventArgs e = null)
        {
            contentResources.ForEach(x => x.OnCultureChanged());
        }
    }
}
