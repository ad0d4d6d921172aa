/*
 * Raises, replaces and closes the demo-instrument trial-period and use-counter notifications for
 * the current fitting session. Initialize reads the offsite-programmer condition once, registers
 * three commands, subscribes to events and registers views, in that order. Each command queues its
 * check through BeginInvoke, refreshes the selection, and stops unless a demo instrument is
 * selected. Derived modules supply the views, severity, view names, the instruments-connected
 * subscription and navigation. They also decide, through ShouldPostponeTrialPeriodNotifications,
 * whether trial-period notices wait in a single postponed slot until ExecutePostponedNotifications
 * runs. Token-keyed notices close their predecessor before being requested again, and a session
 * close or disconnect clears them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.NotificationCenter;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    public abstract class DemoManagerModuleBase : Module
    {
        private const string DemoFlexNotificationPrefix = "String.DemoManager.Notification";
        private const string ToDemoManagerCommandName = "To_DemoManager";
        private const string ToHelpCommandName = "Help";
        /// <summary>
        /// Every collaborator is held as Lazy, so none is resolved until its Value is first read;
        /// the constructor only stores them.
        /// </summary>
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<IDateTimeProvider> dateTimeProvider;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;
        private readonly Lazy<IActiveViewProvider> activeViewProvider;
        /// <summary>
        /// This holds only the latest postponed notice: a later postponement overwrites an earlier
        /// one, so only one deferred notice runs when it is executed.
        /// </summary>
        private Action postponedNotification;
        /// <summary>
        /// This is read once in Initialize, so a later change to the condition is not seen by this
        /// module.
        /// </summary>
        private bool isTelririaProgrammerInRemote;

        protected abstract Severity RemainingTimeNotificationsSeverity { get; }
        protected abstract void RegisterViews();
        /// <summary>
        /// An override that skips the base call loses the instruments-connected subscription, the
        /// session-closed handling and the trial-period change handling.
        /// </summary>
        protected virtual void SubscribeToEvents()
        {
            SubscribeToInstrumentsConnectedEvent();
            SubscribeToEvent<SessionClosedEvent>(OnSessionClosed);
            demoFlexSupport.Value.TrialPeriodChanged += OnTrialPeriodChanged;
        }

        protected abstract string DefaultTrialPeriodAppliedNotificationViewName { get; }
        protected abstract void SubscribeToInstrumentsConnectedEvent();

        /// <summary>
        /// The postpone flag has to be false before this runs, because any re-postponement made
        /// during Invoke is wiped by the null assignment that follows.
        /// </summary>
        protected void ExecutePostponedNotifications()
        {
            postponedNotification?.Invoke();
            postponedNotification = null;
        }

        protected abstract bool ShouldPostponeTrialPeriodNotifications { get; set; }

        private bool IsTelririaProgrammerInRemote => isTelririaProgrammerInRemote;

        protected abstract string DemoManagerViewName { get; }

        [ImportingConstructor]
        public DemoManagerModuleBase(
            IModuleSupport moduleSupport,
            Lazy<IDemoFlexSupport> demoFlexSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<INotificationService> notificationService,
            Lazy<IDateTimeProvider> dateTimeProvider,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            Lazy<IActiveViewProvider> activeViewProvider)
            : base(moduleSupport)
        {
            this.demoFlexSupport = demoFlexSupport;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.notificationService = notificationService;
            this.dateTimeProvider = dateTimeProvider;
            this.phoenixStringResolver = phoenixStringResolver;
            this.notificationTokensProvider = notificationTokensProvider;
            this.activeViewProvider = activeViewProvider;
        }

        /// <summary>
        /// Sealed so that the order stays fixed: the condition is read before anything can use it,
        /// and commands exist before events or views can trigger them.
        /// </summary>
        public sealed override void Initialize()
        {
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");

            RegisterCommands();
            SubscribeToEvents();
            RegisterViews();
        }

        private void RegisterCommands()
        {
            // Every command's can-execute predicate returns true; the real checks happen inside
            // the Execute methods.
            var showTrialPeriodAlreadyEndedNotificationCommand = new PhoenixCommand(_ => ExecuteShowTrialPeriodAlreadyEndedNotification(), _ => true)
            {
                Id = "ShowTrialPeriodAlreadyEndedNotificationCommand"
            };
            RegisterCommand(showTrialPeriodAlreadyEndedNotificationCommand);
            
            var showTrialPeriodDurationNotificationIfNeededCommand = new PhoenixCommand(_ => ExecuteShowTrialPeriodDurationNotificationIfNeeded(), _ => true)
            {
                Id = "ShowTrialPeriodDurationNotificationIfNeededCommand"
            };
            RegisterCommand(showTrialPeriodDurationNotificationIfNeededCommand);

            // The Id is ShowUserCountReachedNotificationCommand, which is the name
            // ExecuteDemoFlexNotifications looks up.
            var showDemoUsesReachedNotificationCommand = new PhoenixCommand(_ => ExecuteShowDemoUsesReachedNotificationIfNeeded(), _ => true)
            {
                Id = "ShowUserCountReachedNotificationCommand"
            };
            RegisterCommand(showDemoUsesReachedNotificationCommand);
        }

        private void ExecuteShowTrialPeriodDurationNotificationIfNeeded()
        {
            // The check is queued through BeginInvoke at Normal dispatcher priority and reads a
            // freshly refreshed selection.
            BeginInvoke(() =>
            {
                selectionSupport.Value.Refresh();

                if (!selectionSupport.Value.Instruments.Any(x => x.IsDemoFlexInstrument))
                {
                    return;
                }

                // The remaining time is in seconds for the current fitting session; a null value
                // suppresses any notice.
                var remainingTrialPeriodSeconds = demoFlexSupport.Value.GetRemainingTrialPeriod(fittingSupport.Value.SessionId);

                // For example, 3 days left (259200 s) gives a ceiling of 3, which is under 7 and
                // positive, so the ends-soon notice shows. A value of 0 or below shows the ended
                // notice, while 6.5 days rounds up to 7 and shows nothing.
                if (remainingTrialPeriodSeconds is not null && LessThanWeekLeft(remainingTrialPeriodSeconds))
                {
                    if (remainingTrialPeriodSeconds > 0)
                    {
                        ShowTrialPeriodEndsSoonNotification(remainingTrialPeriodSeconds);
                        return;
                    }

                    ShowTrialPeriodAlreadyEndedNotification(remainingTrialPeriodSeconds);
                }
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void ExecuteShowDemoUsesReachedNotificationIfNeeded()
        {
            BeginInvoke(() =>
            {
                selectionSupport.Value.Refresh();

                if (!selectionSupport.Value.Instruments.Any(x => x.IsDemoFlexInstrument))
                {
                    return;
                }

                // There is one flag per side, and the notice is shown when either side has reached
                // its limit.
                var hasReachedCounterLimitSide = demoFlexSupport.Value.HasDemoCounterReachedMaxLimit();

                if (hasReachedCounterLimitSide.Any(x => x))
                {
                    ShowDemoUserCounterReachedNotification(hasReachedCounterLimitSide);
                }
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void ExecuteShowTrialPeriodAlreadyEndedNotification()
        {
            BeginInvoke(() =>
            {
                selectionSupport.Value.Refresh();

                if (!selectionSupport.Value.Instruments.Any(x => x.IsDemoFlexInstrument))
                {
                    return;
                }

                var remainingTrialPeriodSeconds = demoFlexSupport.Value.GetRemainingTrialPeriod(fittingSupport.Value.SessionId);
                // Unlike the duration command, this command shows only the ended notice and
                // ignores any time still left.
                if (remainingTrialPeriodSeconds is not null && remainingTrialPeriodSeconds <= 0)
                {
                    ShowTrialPeriodAlreadyEndedNotification(remainingTrialPeriodSeconds);
                }
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void OnTrialPeriodChanged(object sender, TrialPeriodChangedEvent e)
        {
            // Changes that belong to another fitting session are ignored.
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }

            // Any default-applied notice already on screen is closed first, even when the checks
            // below stop a new one from being shown.
            notificationService.Value.CloseNotification(DefaultTrialPeriodAppliedNotificationViewName);

            // A null view name compares as not equal, so the demo page then counts as inactive.
            string activeViewName = activeViewProvider.Value.GetActiveViewByRegion("MainRegion").Name;
            bool demoManagerActive = activeViewName?.Equals(DemoManagerViewName) == true;
            // The event carries the result as TrialPeriodOperationResult (TrialPeriodChangeResult -> TrialPeriodOperationResult)
            // The default-applied notice is skipped for unknown or failed changes, while the demo
            // page is already open, and in offsite programmer sessions.
            if ((e.Reason == TrialPeriodChangeReason.Unknown || e.Result != TrialPeriodOperationResult.Success)
                || demoManagerActive
                || IsTelririaProgrammerInRemote)
            {
                return;
            }

            ShowDefaultTrialPeriodAppliedNotification();
        }

        private void OnSessionClosed(SessionClosedEvent e)
        {
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }
             
            // This notice is closed by view name because it is requested with that name instead of
            // a token.
            notificationService.Value.CloseNotification(DefaultTrialPeriodAppliedNotificationViewName);

            CloseNotificationsUponDisconnect();
        }

        /// <summary>
        /// The key suffix depends on which sides are true: both gives Both, only left gives Left,
        /// only right gives Right; if neither is true, the key ending in a dot is resolved as is.
        /// </summary>
        private string DemoFlexMaxUsesReachedContentResolver(Sideable<bool> sideHasReachedLimit)
        {
            var stringLocation = "String.DemoManager.Notification.DemoCounter.CounterReached.";

            if (sideHasReachedLimit.Left && sideHasReachedLimit.Right)
            {
                stringLocation += "Both";
            }
            else if(sideHasReachedLimit.Left)
            {
                stringLocation += "Left";
            }
            else if(sideHasReachedLimit.Right)
            {
                stringLocation += "Right";
            }

            return phoenixStringResolver.Value.GetString(stringLocation);
        }

        /// <summary>
        /// Days are rounded up, so 6 days plus 1 second counts as 7 and is not under a week.
        /// Callers must pass a non-null value, because Value throws on null.
        /// </summary>
        private bool LessThanWeekLeft(int? remainingTrialPeriodSeconds) => Math.Ceiling(TimeSpan.FromSeconds(remainingTrialPeriodSeconds!.Value).TotalDays) < 7;

        private string DaysRemainingContentResolver(int? remainingTrialPeriod)
        {
            // The resolved format receives the header as the first argument and the remaining-time
            // text as the second.
            var format = "String.DemoManager.Notification.RemainingTimeLessThanOneWeek.Format(Prefix.Days)";
            string messageFormat = phoenixStringResolver.Value.GetString(format);

            var endsTodayKey = "String.DemoManager.Notification.RemainingTime.Header.EndsToday";
            var endsSoonKey = "String.DemoManager.Notification.RemainingTime.Header.EndsSoon";
            // The ends-today header is chosen when now plus the remaining seconds still falls on
            // today's date.
            var messageKey = IsTrialEndingToday(remainingTrialPeriod.Value) ? endsTodayKey : endsSoonKey;
            string messageHeader = phoenixStringResolver.Value.GetString(messageKey);

            string trialPeriodContent = demoFlexSupport.Value.GetRemainingTrialPeriodContentString(remainingTrialPeriod);

            return string.Format(messageFormat, messageHeader, trialPeriodContent);
        }

        private string DaysPassedContentResolver(int? remainingTrialPeriod)
        {
            // Offsite programmer sessions get a separate ended-notice format with the same single
            // argument.
            var format = IsTelririaProgrammerInRemote ? "String.DemoManager.Notification.TrialPeriodEnded.TelririaProgrammer.Format(Days)" : "String.DemoManager.Notification.TrialPeriodEnded.Format(Days)";
            string messageFormat = phoenixStringResolver.Value.GetString(format);

            string trialPeriodContent = demoFlexSupport.Value.GetRemainingTrialPeriodContentString(remainingTrialPeriod);

            return string.Format(messageFormat, trialPeriodContent);
        }

        /// <summary>
        /// This compares calendar dates using the provider's clock: at 23:00 with 7200 s left the
        /// end lands on the next day, so it is not today.
        /// </summary>
        private bool IsTrialEndingToday(int remainingSeconds)
        {
            var timeNow = dateTimeProvider.Value.GetNow();
            return timeNow.AddSeconds(remainingSeconds).Date == timeNow.Date;
        }

        private void ShowTrialPeriodAlreadyEndedNotification(int? remainingTrialPeriodSeconds)
        {
            // While postponing, the call is captured with its seconds value and replayed later
            // instead of showing now.
            if (ShouldPostponeTrialPeriodNotifications)
            {
                postponedNotification = () => ShowTrialPeriodAlreadyEndedNotification(remainingTrialPeriodSeconds);
                return;
            }
            // Closing the previous ended notice by its token first means repeated runs replace it
            // rather than stack.
            notificationService.Value.CloseNotifications(notificationTokensProvider.Value.TrialPeriodEndedToken);
            
            // Content is passed as a delegate, so the string resolution runs only when the service
            // invokes it.
            notificationService.Value.RequestNotification(null, content: () => DaysPassedContentResolver(remainingTrialPeriodSeconds), RemainingTimeNotificationsSeverity, notificationTokensProvider.Value.TrialPeriodEndedToken);
        }

        private void ShowTrialPeriodEndsSoonNotification(int? remainingTrialPeriodSeconds)
        {
            if (ShouldPostponeTrialPeriodNotifications)
            {
                postponedNotification = () => ShowTrialPeriodEndsSoonNotification(remainingTrialPeriodSeconds);
                return;
            }

            notificationService.Value.CloseNotifications(notificationTokensProvider.Value.TrialPeriodEndsToken);

            // This maps the To_DemoManager button identifier to the navigation supplied by the
            // derived class.
            var functionsWithIdentifiersDictionary = new Dictionary<string, Action>
            {
                { ToDemoManagerCommandName, () => GoToDemoManager() },
            };

            notificationService.Value.RequestNotification(
                    functionsWithIdentifiersDictionary,
                    content: () => DaysRemainingContentResolver(remainingTrialPeriodSeconds),
                    RemainingTimeNotificationsSeverity,
                    notificationTokensProvider.Value.TrialPeriodEndsToken);
        }

        /// <summary>
        /// Unlike the trial-period notices, this one ignores the postpone flag and always uses
        /// Warning severity.
        /// </summary>
        private void ShowDemoUserCounterReachedNotification(Sideable<bool> sideHasReachedLimit)
        {
            notificationService.Value.CloseNotifications(notificationTokensProvider.Value.DemoFlexUserCountReachedToken);

            var functionsWithIdentifiersDictionary = new Dictionary<string, Action>
            {
                { ToHelpCommandName, () => GetCommand("OpenHelp").Execute("Help.9_DemoFlex") },
            };

            notificationService.Value.RequestNotification(
                    functionsWithIdentifiersDictionary,
                    content: () => DemoFlexMaxUsesReachedContentResolver(sideHasReachedLimit),
                    Severity.Warning,
                    notificationTokensProvider.Value.DemoFlexUserCountReachedToken);
        }

        /// <summary>
        /// This clears the three token-keyed notices; the default-applied notice is closed
        /// separately, by view name, in OnSessionClosed.
        /// </summary>
        protected void CloseNotificationsUponDisconnect()
        {
            notificationService.Value.CloseNotifications(
                notificationTokensProvider.Value.DemoFlexUserCountReachedToken,
                notificationTokensProvider.Value.TrialPeriodEndedToken,
                notificationTokensProvider.Value.TrialPeriodEndsToken);
        }

        /// <summary>
        /// Only the duration and use-counter checks run here, and the null-conditional call skips a
        /// command lookup that returns null.
        /// </summary>
        protected void ExecuteDemoFlexNotifications()
        {
            GetCommand("ShowTrialPeriodDurationNotificationIfNeededCommand")?.Execute(null);
            GetCommand("ShowUserCountReachedNotificationCommand")?.Execute(null);
        }

        private void ShowDefaultTrialPeriodAppliedNotification()
        {
            if (ShouldPostponeTrialPeriodNotifications)
            {
                postponedNotification = () => ShowDefaultTrialPeriodAppliedNotification();
                return;
            }

            var functionsWithIdentifiersDictionary = new Dictionary<string, Action>
            {
                { ToDemoManagerCommandName, () => GoToDemoManager() },
            };

            // This notice is keyed by view name rather than by a token, which is why
            // OnTrialPeriodChanged and OnSessionClosed close it that way.
            notificationService.Value.RequestNotification(
                DefaultTrialPeriodAppliedNotificationViewName,
                functionsWithIdentifiersDictionary,
                content: () =>
                {
                    // The first selected instrument's family picks the String.<family> resource,
                    // so the selection must hold at least one instrument when the content is
                    // built.
                    var family = selectionSupport.Value.Instruments.First().Family.Name;
                    var styleName = phoenixStringResolver.Value.GetString($"String.{family}");
                    return string.Format(phoenixStringResolver.Value.GetString("String.DemoManager.Notification.TrialPeriodDefaultApplied.Format(InstrumentName)"), styleName);
                },
                Severity.Info);
        }

        /// <summary>
        /// This is called by the To_DemoManager actions of both the ends-soon and the
        /// default-applied notices.
        /// </summary>
        protected abstract void GoToDemoManager();
    }
}
