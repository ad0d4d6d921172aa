/*
 * Looks up a localized resource the same way as its base converter, but can switch to a
 * feature-specific variant of the key. When FeatureName is set and that feature is enabled, the
 * key from the base PrepareResourceKey gets a feature suffix. The thread-specific lookup and
 * missing-key fallbacks are still done by the base Convert.
 */
using System;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
    public class FeatureToggleKeyToResourceConverter : KeyToResourceConverter
    {
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration;

        public FeatureToggleKeyToResourceConverter()
            : this(LazyServiceLocator.GetInstance<INewUIThreadResourcesManager>(),
                LazyServiceLocator.GetInstance<Core.IUiResourceManager>(),
                LazyServiceLocator.GetInstance<IQueryFeatureTogglesConfiguration>())
        {
        }

        /// <param name="featureTogglesConfiguration">Optional Parameter. Has to specify a Feature Name in code or SelectString in XAML. The unchanged Key is passed on, when the Feature is disabled.</param>
        internal FeatureToggleKeyToResourceConverter(Lazy<INewUIThreadResourcesManager> newUiThreadResourcesManager,
            Lazy<Phoenix.CommonUI.Core.IUiResourceManager> uiResourceManager,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration) : base(newUiThreadResourcesManager,
            uiResourceManager)
        {
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        public FeatureName? FeatureName { get; set; }

        protected override string PrepareResourceKey(object value)
        {
            // With no FeatureName, or with the feature disabled, the base key is used unchanged.
            if (FeatureName == null || !IsFeatureEnabled())
            {
                return base.PrepareResourceKey(value);
            }
         
            // A base key Lbl.Save with an enabled feature becomes Lbl.Save.FeatureToggle. followed
            // by the enum name of FeatureName.
            return base.PrepareResourceKey(value) + $".FeatureToggle.{FeatureName}";
        }

        private bool IsFeatureEnabled()
        {
            // A null Lazy, or a configuration that resolves to null, gives null rather than true,
            // so it counts as disabled.
            return featureTogglesConfiguration?.Value?.IsEnabled(FeatureName.Value) == true;
        }
    }
}
