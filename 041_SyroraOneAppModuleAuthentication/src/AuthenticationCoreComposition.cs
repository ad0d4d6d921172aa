/*
 * Registers the authentication module's facades, flows, marketing consent toggle and profile deep
 * link action with a DryIoc registrator. Each registration except the deep link action is a
 * singleton. So every screen that resolves a flow interface shares one flow object and the state
 * it holds, such as DeleteAccountFlow's subject and deleted flag.
 */
using DryIoc;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Authentication.Core.Consents;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.DeepLinks;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;
using Syrora.OneApp.Module.Contracts.Authentication;

namespace Syrora.OneApp.Module.Authentication.Core;

/// <summary>
/// The account flows (sign-in, profile, create and delete account, data location, marketing consent) and the
/// marketing consent toggle; the profile link opens the profile.
/// </summary>
public static class AuthenticationCoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // MyProfileFacade is registered once under both interfaces, so with singleton reuse the
        // profile facade and the profile flow resolve to the same instance.
        registrator.RegisterMany(new[] { typeof(IMyProfileFacade), typeof(IMyProfileFlow) }, typeof(MyProfileFacade), Reuse.Singleton);
        registrator.Register<ISignInFacade, SignInFacade>(Reuse.Singleton);
        registrator.Register<ISignUpFacade, Flows.SignUp.SignUpFacade>(Reuse.Singleton);
        registrator.Register<ISignInFlow, SignInFlow>(Reuse.Singleton);
        registrator.Register<ICreateAccountFlow, CreateAccountFlow>(Reuse.Singleton);
        registrator.Register<IDeleteAccountFlow, DeleteAccountFlow>(Reuse.Singleton);
        registrator.Register<IDataLocationFlow, DataLocationFlow>(Reuse.Singleton);
        registrator.Register<IMarketingConsentFlow, MarketingConsentFlow>(Reuse.Singleton);
        // MarketingConsentToggle is also one shared instance behind both the consent toggle
        // interface and the trigger interface.
        registrator.RegisterMany(new[] { typeof(IToggleConsent), typeof(IMarketingConsentTrigger) }, typeof(MarketingConsentToggle), Reuse.Singleton);
        // No reuse is passed here, so the container's default reuse applies instead of a
        // singleton.
        registrator.Register<IDeepLinkAction, MyProfileDeepLinkAction>();
    }
}
