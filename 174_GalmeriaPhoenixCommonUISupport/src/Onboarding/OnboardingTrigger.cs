namespace Galmeria.Phoenix.CommonUI.Support.Onboarding
{
  /// <summary>
  /// ManualOnly is zero, so a default-valued trigger means on-demand only.
  /// </summary>
  public enum OnboardingTrigger
  {
    ManualOnly, // Onboarding is not triggered automatically, it can only be launched on-demand
    ApplicationStartup, // Application will attempt to launch onboarding(s) every time it is launched
    ShellContentRendered, // the shell's content has been rendered (179's ShellNewViewModel launches on it)
  }
}
