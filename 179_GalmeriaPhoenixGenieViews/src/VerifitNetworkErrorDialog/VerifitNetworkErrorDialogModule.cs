/*
 * Registers the network error dialog in the modal dialog region when the module initializes,
 * choosing the view and view model pair by a feature toggle. Both branches use the key
 * "VerifitNetworkErrorDialogView" and pass the same configure callback, which gives the view model
 * the three Verifit address preference paths and the three translation keys for the address type
 * choice.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitNetworkErrorDialog; // restored (174 holds it: VerifitNetworkErrorDialogViewModel)
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.VerifitNetworkErrorDialog
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitNetworkErrorDialogModule : Module
    {
        [ImportingConstructor]
        public VerifitNetworkErrorDialogModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.PhoenixMpViewRestructure))
            {
                // With the toggle on, the derived view model is used, so the dialog also gets
                // Instructions and the "ConnectVerifit" primary command from it.
                RegisterViewFactory<VerifitNetworkErrorDialogView, VerifitNetworkErrorDialogGenieViewModel>(
                    "VerifitNetworkErrorDialogView", RegionNames.ModalDialogRegion,
                    vm => vm.Configure(
                        VerifitSupport.VerifitAddressTypePreferencePath,
                        VerifitSupport.VerifitHostnamePreferencePath,
                        VerifitSupport.VerifitIpAddressPreferencePath,
                        TranslationKeys.VerifitAddressTypeHeader,
                        TranslationKeys.VerifitAddressTypeHostname,
                        TranslationKeys.VerifitAddressTypeIP4Address));
            }
            else
            {
                // The base view model is used here; keeping the configure arguments identical to
                // the other branch means both dialogs read the same preference paths and show the
                // same address type labels.
                RegisterViewFactory<VerifitNetworkErrorDialogOldView, VerifitNetworkErrorDialogViewModel>(
                    "VerifitNetworkErrorDialogView", RegionNames.ModalDialogRegion,
                    vm => vm.Configure(
                        VerifitSupport.VerifitAddressTypePreferencePath,
                        VerifitSupport.VerifitHostnamePreferencePath,
                        VerifitSupport.VerifitIpAddressPreferencePath,
                        TranslationKeys.VerifitAddressTypeHeader,
                        TranslationKeys.VerifitAddressTypeHostname,
                        TranslationKeys.VerifitAddressTypeIP4Address));
            }
        }
    }
}
