/*
 * Registers two commands at initialization that route UI requests into the onboarding service
 * through the safe executor. One opens an onboarding by id; the other opens the first unfinished
 * onboarding for a trigger, unless the DisableHCPOnboardingAutoStart application setting is "true"
 * in any letter case.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Onboarding;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Onboarding;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class OnboardingModule : Module
{
    private readonly Lazy<IOnboardingService> onboardingService;
    private readonly Lazy<IOnboardingSafeExecutor> onboardingSafeExecutor;
    private readonly Lazy<IPhoenixApplicationSettings> applicationSettings;

    [ImportingConstructor]
    public OnboardingModule(Lazy<IOnboardingService> onboardingService, IModuleSupport moduleSupport, Lazy<IOnboardingSafeExecutor> onboardingSafeExecutor, Lazy<IPhoenixApplicationSettings> applicationSettings) : base(moduleSupport)
    {
        this.onboardingService = onboardingService;
        this.onboardingSafeExecutor = onboardingSafeExecutor;
        this.applicationSettings = applicationSettings;
    }

    public override void Initialize()
    {
        // Typed command whose parameter arrives as an OnboardingId.
        var openOnboardingCommand = new UICommand<OnboardingId>(ExecuteOpenOnboarding)
        {
            Id = "OpenOnboarding",
        };
        RegisterCommand(openOnboardingCommand);

        // Can-execute always returns true; the parameter arrives untyped and is cast later.
        var openOnboardingOnTriggerCommand = new PhoenixCommand(ExecuteOpenOnboardingOnTrigger, _ => true)
        {
            Id = "OpenOnboardingOnTrigger",
        };
        RegisterCommand(openOnboardingOnTriggerCommand);
    }

    private void ExecuteOpenOnboarding(OnboardingId onboardingId)
    {
        onboardingSafeExecutor.Value.Execute(() => onboardingService.Value.LaunchOnboarding(onboardingId));
    }

    private void ExecuteOpenOnboardingOnTrigger(object onboardingTrigger)
    {
        string disableHCPOnboardingAutoStart = applicationSettings.Value.LookupValue("DisableHCPOnboardingAutoStart");
        // A missing setting (null) leaves auto-start on; ToLower makes "TRUE" or "True" disable it
        // as well.
        if (disableHCPOnboardingAutoStart != null && disableHCPOnboardingAutoStart.ToLower().Equals("true"))
            return;
        
        // The cast runs inside the executor lambda, so a parameter that is not a boxed
        // OnboardingTrigger fails there rather than in this method.
        onboardingSafeExecutor.Value.Execute(() => onboardingService.Value.LaunchOnboardingOnTrigger((OnboardingTrigger)onboardingTrigger));
    }
}
