namespace Galmeria.Phoenix.CommonUI.Support.Onboarding
{
  public enum OnboardingId
  {
    /// <summary>
    /// ZENTATRA is zero and is the value of an unset OnboardingId.
    /// </summary>
    ZENTATRA,

    // onboarding for testing, should be used by unit tests only, maps to nonexistent onboarding.xml
    ForTestingOnly,

    // The name 179's AdditionalToolsViewModel reopens the ZENTATRA onboarding by (CreateReopenZENTATRAOnboardingCommand...)
    GNFositionOnboarding = ZENTATRA,
  }
}
