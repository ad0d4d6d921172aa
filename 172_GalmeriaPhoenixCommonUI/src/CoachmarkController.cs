/*
 * Drives the onboarding coachmark flow by navigating coachmark views into a dedicated region,
 * showing a dialog for information coachmarks and using screen interaction blockers whose
 * callbacks move on to the next step. ShowInitialCoachmark leads to ShowScrollThroughOnboarding,
 * whose callbacks show the File callouts and then the Portfolio callouts; each of these shows step
 * 1 through the registry after a further callback. Every flow step runs inside the onboarding safe
 * executor, so an exception there is logged and tracked rather than thrown; Show runs directly.
 * Activating any view removes all coachmarks.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI;

[Export(IsSingleton = true)]
public class CoachmarkController : ApplicationModule, ICoachmarkController
{
	private readonly ICoachmarkRegistry coachmarkRegistry;
	private readonly IOnboardingSafeExecutor onboardingSafeExecutor;
	private readonly IDialogService dialogService;
	private readonly IScreenInteractionService screenInteractionService;
	private readonly IApplicationUsageLogging applicationUsageLogging;
	/// <summary>
	/// Region that hosts coachmark views. Deactivation events are filtered on this name, ignoring
	/// case.
	/// </summary>
	private const string CoachmarkRegion = "CoachmarkRegion";

	[ImportingConstructor]
	public CoachmarkController(IModuleSupport moduleSupport, ICoachmarkRegistry coachmarkRegistry, IOnboardingSafeExecutor safeExecutor, IDialogService dialogService, IScreenInteractionService screenInteractionService, IApplicationUsageLogging applicationUsageLogging) : base(moduleSupport)
	{
		this.coachmarkRegistry = coachmarkRegistry;
		this.onboardingSafeExecutor = safeExecutor;
		this.dialogService = dialogService;
		this.screenInteractionService = screenInteractionService;
		this.applicationUsageLogging = applicationUsageLogging;
	}

	public override void Initialize()
	{
		// Any view activation clears the coachmark region, the information dialog and its blocker.
		this.SubscribeToEvent<AfterNewViewActivated>(e => RemoveCoachmarks(), EventThread.MainThread);
		// The filter lets only deactivations in the coachmark region reach the handler, so
		// "coachmarkregion" also matches.
		this.SubscribeToEvent<ViewDeactivatedEvent>(
			e => RemoveCoachmarkForViewInRegion(e.ViewName, e.RegionName),
			EventThread.MainThread,
			e => string.Equals(e.RegionName, CoachmarkRegion, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Shows the information dialog for the request, blocks screen interaction under that dialog's
	/// name and navigates the coachmark id into the coachmark region. It returns Succeeded whenever
	/// it completes.
	/// </summary>
	public ShowCoachmarkOutcome Show(string coachmarkId, ICoachmarkRequest coachmarkRequest)
	{
		// Ok logs the initial-window-to-first-screen navigation only for an
		// InitialWindowCoachmarkRequest, then tears down every coachmark.
		var actions = new Dictionary<string, Action>
		{
			{
				SystemDialogId.Ok, () =>
				{
					if (coachmarkRequest is InitialWindowCoachmarkRequest initialRequest)
					{
						applicationUsageLogging.TrackNavigation(OnboardingViewNames.InitialWindowCoachmarkView, OnboardingViewNames.FirstScreenOnboardingView, ViewActivationSource.Unknown);
					}

					RemoveCoachmarks();
				}
			}
		};

		// Only callout requests get a Cancel command. It logs going back, removes the coachmarks
		// and restarts the flow at the initial coachmark.
		if (coachmarkRequest is CalloutCoachmarkRequest calloutRequest)
		{
			actions.Add(Strings.Action_Cancel, () =>
			{
				applicationUsageLogging.TrackNavigation(OnboardingViewNames.FirstScreenOnboardingView, OnboardingViewNames.InitialWindowCoachmarkView, ViewActivationSource.Unknown);
				RemoveCoachmarks();
				ShowInitialCoachmark();
			});
		}

		dialogService.ShowDialogWithCommands(OnboardingViewNames.CoachmarkInformationView, null, null, null, null, actions, null, coachmarkRequest);

		screenInteractionService.InstallScreenInteractionBlocker(OnboardingViewNames.CoachmarkInformationView);
		this.NavigateInRegion<object>(CoachmarkRegion, coachmarkId);

		return ShowCoachmarkOutcome.Succeeded;
	}

	/// <summary>
	/// Undoes Show: deactivates each active coachmark view, closes the information dialog and
	/// removes its blocker. With nothing shown, all three steps still run.
	/// </summary>
	public void RemoveCoachmarks()
	{
		GetActiveViewsInRegion(CoachmarkRegion).ForEach(view => Deactivate(view, CoachmarkRegion));
		CloseDialog(OnboardingViewNames.CoachmarkInformationView);
		screenInteractionService.RemoveScreenInteractionBlocker(OnboardingViewNames.CoachmarkInformationView);
	}

	public void ShowInitialCoachmark()
	{
		onboardingSafeExecutor.Execute(() =>
										   {
											   this.NavigateInRegion<object>(CoachmarkRegion, CoachmarksView.InitialCoachmarkView);
											   // This callback, registered under the initial
											   // coachmark's name, logs the move and advances to
											   // the scroll-through step.
											   screenInteractionService.RegisterScreenInteractionBlockerTarget((_) =>
																																   {
																																	   applicationUsageLogging.TrackNavigation(OnboardingViewNames.InitialWindowCoachmarkView, OnboardingViewNames.ScrollThroughOnboardingView, ViewActivationSource.Unknown);
																																	   ShowScrollThroughOnboarding();
																																   }, CoachmarksView.InitialCoachmarkView);
										   });
	}

	public void ShowScrollThroughOnboarding()
	{
		onboardingSafeExecutor.Execute(() =>
										   {
											   this.NavigateInRegion<object>(CoachmarkRegion, CoachmarksView.ScrollThroughOnboarding);
											   // The initial coachmark's blocker is dropped before
											   // a new target is registered for the scroll-through
											   // view.
											   screenInteractionService.RemoveScreenInteractionBlocker(CoachmarksView.InitialCoachmarkView);
											   screenInteractionService.RegisterScreenInteractionBlockerTarget((_) =>
																																   {
																																	   applicationUsageLogging.TrackNavigation(OnboardingViewNames.ScrollThroughOnboardingView, OnboardingViewNames.FirstScreenOnboardingView, ViewActivationSource.Unknown);
																																	   ShowCoachmarkCallouts(ApplicationStateEnum.File, 4);
																																	   // Registered only after the File callouts were
																																	   // shown, so this second callback leads to the
																																	   // Portfolio callouts with five steps. Both callbacks
																																	   // use the scroll-through view's name.
																																	   screenInteractionService.RegisterScreenInteractionBlockerTarget((_) =>
																																																									   {
																																																										   applicationUsageLogging.TrackNavigation(OnboardingViewNames.ScrollThroughOnboardingView, OnboardingViewNames.PortfolioViewCalloutView, ViewActivationSource.Unknown);
																																																										   ShowCoachmarkCallouts(ApplicationStateEnum.Portfolio, 5);
																																																										   // The last step of the chain removes the
																																																										   // scroll-through blocker.
																																																										   screenInteractionService.RemoveScreenInteractionBlocker(CoachmarksView.ScrollThroughOnboarding);
																																																									   }, CoachmarksView.ScrollThroughOnboarding);
																																   }, CoachmarksView.ScrollThroughOnboarding);
										   });
	}

	/// <summary>
	/// Navigates the application-state view into the coachmark region. When the blocker target
	/// registered under the region name fires, it logs the matching navigation and shows callout 1
	/// of numberOfSteps.
	/// </summary>
	public void ShowCoachmarkCallouts(string applicationState, int numberOfSteps)
	{
		onboardingSafeExecutor.Execute(() =>
										   {
											   this.NavigateInRegion<object>(CoachmarkRegion, applicationState);
											   screenInteractionService.RemoveScreenInteractionBlocker(CoachmarksView.ScrollThroughOnboarding);
											   screenInteractionService.RegisterScreenInteractionBlockerTarget((_) =>
                                                                                                                   {
																																	   // Only File and Portfolio are tracked. Any other
																																	   // state shows its first callout without a tracking
																																	   // call.
																																	   switch (applicationState)
																																	   {
																																			case ApplicationStateEnum.File:
																																				applicationUsageLogging.TrackNavigation(OnboardingViewNames.FirstScreenOnboardingView, OnboardingViewNames.DataUploadCalloutView, ViewActivationSource.Unknown);
																																				break;
																																			case ApplicationStateEnum.Portfolio:
																																				applicationUsageLogging.TrackNavigation(OnboardingViewNames.PortfolioViewCalloutView, OnboardingViewNames.ProcessViewCalloutView, ViewActivationSource.Unknown);
																																				break;
																																		}

																																	   ShowNextCallout(applicationState, 1, numberOfSteps);
																																   }, CoachmarkRegion);
										   });
	}

	/// <summary>
	/// Looks up the control registered under the application state and shows it a
	/// CalloutCoachmarkRequest; with no registered control it does nothing. For example, the File
	/// state with step 1 and 4 steps shows "1 of 4" on that control.
	/// </summary>
	public void ShowNextCallout(string applicationState, int stepNumber, int numberOfSteps)
	{
		onboardingSafeExecutor.Execute(() =>
									   {
										   ICoachmarkControl coachmarkControl;
										   if (coachmarkRegistry.TryGetCoachmark(applicationState, out coachmarkControl))
										   {
											   coachmarkControl.Show(new CalloutCoachmarkRequest { StepNumber = stepNumber, NumberOfSteps = numberOfSteps }, null);
										   }
									   });
	}
	/// <summary>
	/// While any dialog is open, the coachmark views stay. Otherwise every active view in the
	/// coachmark region is deactivated.
	/// </summary>
	private void RemoveCoachmarkForViewInRegion(string viewName, string regionName)
	{
		if (dialogService.GetActiveDialogs().Count > 0)
		{
			return;
		}

		this.GetActiveViewsInRegion(CoachmarkRegion).ForEach(this.Deactivate);
	}
}
