/*
 * Singleton that keeps every registered resource set on the current UI culture, pushing it on
 * construction and on each UiCultureChanged.
 */
using System;
using System.Collections.Generic;

using Syrora.SoundStudio.Localization.Resources;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Localization
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public class ResourcesManager : IResourcesManager
    {
        private readonly ICurrentCultureManager cultures;
        private readonly List<ResourcesBase> resources = new List<ResourcesBase>();

        public ResourcesManager(ICurrentCultureManager cultures)
        {
            this.cultures = cultures;
            this.cultures.UiCultureChanged += this.OnUiCultureChanged;
            // Sets must be added before the first push below, or that push would reach an empty
            // list.
            this.Intialize();
            this.OnUiCultureChanged();
        }

        private void Intialize()
        {
            this.resources.AddRange(AllResources.Resources);
        }

        /// <summary>
        /// Defaulted parameters let this serve both as the event handler and as a direct call.
        /// </summary>
        private void OnUiCultureChanged(object sender = null, EventArgs e = null)
        {
            this.resources.ForEach(x => x.CurrentCultureInfo = this.cultures.UiCulture);
        }
    }
}
