/*
 * Registers the audio clip ringtones view in the main region under one name. The new-layout toggle
 * picks the new or old view class, and both use AudioClipRingtonesViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.AudioClipRingtones;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class AudioClipRingtonesModule : Module
{
    [ImportingConstructor]
    public AudioClipRingtonesModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        if (IsFeatureEnabled(FeatureName.NewApplicationLayout))
            RegisterViewFactory<AudioClipRingtonesView, AudioClipRingtonesViewModel>("AudioClipRingtonesView", "MainRegion");
        else
            RegisterViewFactory<AudioClipRingtonesOldView, AudioClipRingtonesViewModel>("AudioClipRingtonesView", "MainRegion");
    }
}
