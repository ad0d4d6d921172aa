/*
 * Registers the audio clip accessories screen as "AudioClipAccessoriesView" in "MainRegion". The
 * newer view is used when the firmware-update feature toggle is on and the old view otherwise, and
 * both are bound to AudioClipAccessoriesViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AudioClipAccessories
{
   [Export(typeof(IPhoenixModule))]
   public class AudioClipAccessoriesModule: Module
   {
      [ImportingConstructor]
      public AudioClipAccessoriesModule(IModuleSupport moduleSupport)
         : base(moduleSupport)
      {
      }

      public override void Initialize()
      {
         // This is the same toggle AccessoriesModule checks, so the two accessory screens switch
         // to their new views together.
         if (IsFeatureEnabled(FeatureName.Feature2158473_DLabsLia4AccessoryFirmwareUpdate))
         {
            RegisterViewFactory<AudioClipAccessoriesView, AudioClipAccessoriesViewModel>(
               "AudioClipAccessoriesView", "MainRegion");
         }
         else
         {
            RegisterViewFactory<AudioClipAccessoriesOldView, AudioClipAccessoriesViewModel>(
               "AudioClipAccessoriesView", "MainRegion");
         }
      }
   }
}
