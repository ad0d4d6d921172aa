namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Names of the onboarding views; each value equals its name.
/// </summary>
public static class OnboardingViewNames
{
	public const string InitialWindowCoachmarkView = "InitialWindowCoachmarkView";
	public const string FirstScreenOnboardingView = "FirstScreenOnboardingView";
	public const string ScrollThroughOnboardingView = "ScrollThroughOnboardingView";
	public const string PortfolioViewCalloutView = "PortfolioViewCalloutView";
	public const string DataUploadCalloutView = "DataUploadCalloutView";
	public const string ProcessViewCalloutView = "ProcessViewCalloutView";
	public const string CoachmarkInformationView = "CoachmarkInformationView";
}

/// <summary>
/// Names of the coachmark views; each value equals its name.
/// </summary>
public static class CoachmarksView
{
	public const string InitialCoachmarkView = "InitialCoachmarkView";
	public const string ScrollThroughOnboarding = "ScrollThroughOnboarding";
}

/// <summary>
/// The application states the coachmark callouts are shown for; each value equals its name.
/// </summary>
public static class ApplicationStateEnum
{
	public const string File = "File";
	public const string Portfolio = "Portfolio";
}

/// <summary>
/// Ids of the system dialogs' buttons.
/// </summary>
public static class SystemDialogId
{
	public const string Ok = "Ok";
}

/// <summary>
/// Keys of the string resources the dialogs' buttons name.
/// </summary>
public static class Strings
{
	public const string Action_Cancel = "Action_Cancel";
}

public enum ShowCoachmarkOutcome
{
	Succeeded
}
