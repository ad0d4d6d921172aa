/*
 * Registers the personal profile screen on initialization. With the
 * ImprovedAudibleContrastThreshold toggle on, it registers the newer view; otherwise it registers
 * the old one. Both use the name "PersonalProfileView", the region "MainRegion" and
 * PersonalProfileViewModel.
 */
namespace Galmeria.Phoenix.GenieViews.PersonalProfile;

using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class PersonalProfileModule : Module
{
    private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

    [ImportingConstructor]
    public PersonalProfileModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
        // Kept lazy and read only in Initialize, so the toggle configuration is resolved when the
        // module initializes and not when it is constructed.
        this.featureToggles = moduleSupport.FeatureToggle;
    }

    public override void Initialize()
    {
        if (this.featureToggles.Value.IsEnabled(FeatureName.ImprovedAudibleContrastThreshold))
        {
            this.RegisterViewFactory<PersonalProfileView, PersonalProfileViewModel>("PersonalProfileView", "MainRegion");
        }
        else
        {
            this.RegisterViewFactory<PersonalProfileOldView, PersonalProfileViewModel>("PersonalProfileView", "MainRegion");
        }
    }
}
