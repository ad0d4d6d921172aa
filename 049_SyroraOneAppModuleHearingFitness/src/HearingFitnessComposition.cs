/*
 * Adds the hearing fitness module's registrations to a DryIoc registrator: the core composition
 * first, then the UI pages and notifications. Pages go in as view and view model pairs through
 * RegisterPage, and notifications as notification and model pairs through RegisterNotification.
 * Configure keeps no state of its own, so one call does all the work.
 */
using DryIoc;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Module.HearingFitness.Core;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;
using Syrora.OneApp.Module.HearingFitness.Core.Onboarding;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.DatePicker;
using Syrora.OneApp.Module.HearingFitness.UI.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.UI.Dashboard;
using Syrora.OneApp.Module.HearingFitness.UI.Notifications;
using Syrora.OneApp.Module.HearingFitness.UI.Onboarding;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartAddons;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime;

namespace Syrora.OneApp.Module.HearingFitness.UI;

public static class HearingFitnessComposition
{
    /// <summary>
    /// Every registration, core and UI, goes into the single registrator passed in, so the caller
    /// must supply the container that will later resolve these pages and notifications.
    /// </summary>
    public static void Configure(IRegistrator registrator)
    {
        // The core composition runs on the same registrator before any UI pair is added, so the UI
        // types end up in the same container as the core services.
        HearingFitnessCoreComposition.Configure(registrator);

        // Onboarding
        registrator.RegisterPage<OnboardingPage, OnboardingViewModel>();

        // Dashboard
        registrator.RegisterPage<HearingFitnessPage, HearingFitnessViewModel>();

        // Daily Goal
        registrator.RegisterPage<DailyGoalView, DailyGoalViewModel>();
        // This learn-more view is grouped with the daily goal pages and is registered as its own
        // view and view model pair.
        registrator.RegisterPage<HearingFitnessLearnMoreView, HearingFitnessLearnMoreViewModel>();

        // Wearing time
        registrator.RegisterPage<WearingTimeView, WearingTimeViewModel>();
        registrator.RegisterPage<LegendLearnMorePage, LegendLearnMoreViewModel>();
        // The date picker is a bottom sheet, yet it is registered through RegisterPage like the
        // full pages above.
        registrator.RegisterPage<DatePickerBottomSheet, DatePickerViewModel>();

        // Notifications
        registrator.RegisterNotification<ConnectToAppReminderNotification, ConnectToAppReminderNotificationModel>();
        // The three-day and six-day reminders are separate notification types, each with its own
        // model.
        registrator.RegisterNotification<DailyGoalNotAchieved3DaysInRowNotification, DailyGoalNotAchieved3DaysInRowNotificationModel>();
        registrator.RegisterNotification<DailyGoalNotAchieved6DaysInRowNotification, DailyGoalNotAchieved6DaysInRowNotificationModel>();
        registrator.RegisterNotification<InvitationToHearingFitnessNotification, InvitationToHearingFitnessNotificationModel>();
        registrator.RegisterNotification<MonthReportNotification, MonthReportNotificationModel>();
        registrator.RegisterNotification<ProgressFeedbackNotification, ProgressFeedbackNotificationModel>();
        registrator.RegisterNotification<WeekReportNotification, WeekReportNotificationModel>();
        // Each notification is paired with its model type in the same way as the pages.
        registrator.RegisterNotification<DailyGoalAchievedNotification, DailyGoalAchievedNotificationModel>();
    }
}
