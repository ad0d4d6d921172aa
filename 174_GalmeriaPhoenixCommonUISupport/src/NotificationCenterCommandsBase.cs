/*
 * Runs a toolbar notification center whose tiles are added, updated or removed through work queued
 * with BeginInvoke, keyed by notification Id. A tile is shown through two timers: an opening timer
 * (300 ms) makes it visible and opens the center. A closing timer (8 s) then hides it, and the
 * center closes once no tile is visible. While a dialog or banner is open, tiles are parked in
 * notificationsToShowLater and replayed when the tracker reports everything closed. Initialize
 * must run before any push or removal, because it creates the tile command that they all use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// A base class for NotificationCenter commands, that is shared with ZENTATRA.
    /// </summary>
    public abstract class NotificationCenterCommandsBase : MenuAndToolBarCommandModule, INotificationCenter, IDisposable
    {
        /// <summary>
        /// Created in Initialize and null until then; it holds every tile, and its Visible flag is
        /// the open state of the center.
        /// </summary>
        private NotificationCenterTileCommand notificationCenter;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<INavigationControl> navigationControl;
        private readonly Lazy<ITimerProvider> timerProvider;
        private readonly Lazy<IDialogsAndBannersTracker> dialogsAndBannersTracker;
        private readonly IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration;
        /// <summary>
        /// Set by the toolbar toggle and cleared by every close or request-driven open. While it is
        /// true, added tiles get no opening timer, and updated tiles in an open center are not
        /// rescheduled.
        /// </summary>
        private bool isOpenedFromToolbar;
        private const string NotificationCenterStringPrefix = "String.MenuAndToolBar.NotificationCenter.";
        private const string NotificationCenterStringZENTATRAPrefix = "String.ZENTATRA.MenuAndToolBar.NotificationCenter.";
        /// <summary>
        /// How long the opening timer waits before a tile is shown and the center is opened.
        /// </summary>
        private readonly TimeSpan notificationOpeningDelay = TimeSpan.FromMilliseconds(300);
        /// <summary>
        /// How long a shown tile stays visible before its closing timer hides it.
        /// </summary>
        private readonly TimeSpan notificationClosingDelay = TimeSpan.FromSeconds(8);

        /// <summary>
        /// Tiles whose display was deferred because a dialog or banner was open. It is drained
        /// front to back when the tracker reports nothing open, and cleared when the center is
        /// opened from the toolbar.
        /// </summary>
        private readonly List<NotificationTileCommand> notificationsToShowLater = new List<NotificationTileCommand>();

        /// <summary>
        /// Id used to create the command, to check its availability and to check CanExecute in
        /// CanOpenNotificationCenter.
        /// </summary>
        protected abstract string CommandId { get; }

        /// <summary>
        /// ActiveOverlay values during which the center must not open; CanOpenNotificationCenter
        /// compares the current overlay against each entry.
        /// </summary>
        protected abstract string[] OverlayBlacklist { get; }

        protected NotificationCenterCommandsBase(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<INavigationControl> navigationControl,
            Lazy<ITimerProvider> timerProvider,
            Lazy<IDialogsAndBannersTracker> dialogsAndBannersTracker,
            IModuleSupport moduleSupport,
            ILogging logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging)
        {
            eventAggregator = moduleSupport.EventAggregator;
            this.navigationControl = navigationControl;
            this.timerProvider = timerProvider;
            this.dialogsAndBannersTracker = dialogsAndBannersTracker;
            // Unlike the Lazy dependencies, which resolve on first use, the feature toggle
            // configuration is resolved here in the constructor.
            this.queryFeatureTogglesConfiguration = moduleSupport.FeatureToggle.Value;
        }

        /// <summary>
        /// Creates the command so that executing it toggles the center, CanOpenNotificationCenter
        /// decides CanExecute, and IsAvailable(CommandId) decides availability. It then wraps the
        /// command in the center tile, registers it and subscribes to the events that drive refresh
        /// and deferral.
        /// </summary>
        public override void Initialize()
        {
            // Setup the command
            var command = CreateCommand(CommandId, this.ToggleNotificationCenterFromToolBar, this.CanOpenNotificationCenter, () => this.IsAvailable(CommandId));

            var headerKey = NotificationCenterStringPrefix + "Header";

            // With the ZENTATRA toggle on, the header key becomes
            // "String.ZENTATRA.MenuAndToolBar.NotificationCenter.Header" instead of the default
            // prefix plus "Header".
            if (this.queryFeatureTogglesConfiguration.IsEnabled(FeatureName.ZENTATRA))
            {
                headerKey = NotificationCenterStringZENTATRAPrefix + "Header";
            }

            // The tile's close command has no canExecute, so closing is always allowed.
            this.notificationCenter = new NotificationCenterTileCommand(command, this.eventAggregator) { TileHeaderKey = headerKey, CloseCommand = new UICommand(this.CloseNotificationCenter, canExecute: null) { Id = "NotificationCenter.Close" } };

            FillCommandProperties(this.notificationCenter, CommandId);

            RegisterCommand(this.notificationCenter);

            SubscribeToEvent<ToolBarCommandsRequerySuggestedEvent>(this.OnToolBarCommandsRequerySuggested);
            SubscribeToEvent<DialogsAndBannersStateChangedEvent>(this.OnDialogsAndBannersStateChanged);

            // Lets the center close itself when its command stops being executable.
            this.notificationCenter.CanExecuteChanged += this.NotificationCenterCanExecuteChanged;
        }

        public void PushNotification(NotificationRequest notificationRequest)
        {
            // The work runs later on the dispatcher at Normal priority; the calling thread does
            // not wait for it.
            BeginInvoke(
                () =>
                {
                    // A null request or a null or empty Id is only logged, and no tile is created
                    // or changed.
                    if (string.IsNullOrEmpty(notificationRequest?.Id))
                    {
                        this.Logger<NotificationCenterCommandsBase>().Debug("PushNotification. Invalid notification request");
                        return;
                    }

                    // Id is the matching key, so pushing the same Id again updates the existing
                    // tile instead of adding a second one.
                    var existingNotification = this.notificationCenter.Notifications.FirstOrDefault(c => c.Id == notificationRequest.Id);

                    if (existingNotification is not null)
                    {
                        this.UpdateNotification(existingNotification, notificationRequest);
                    }
                    else
                    {
                        this.AddNotification(notificationRequest);
                    }

                    this.RefreshCommandsStates();
                },
                DispatcherPriority.Normal);

            // Runs on the calling thread right after queuing, so it also logs requests that the
            // queued work will reject.
            this.Logger<NotificationCenterCommandsBase>().Debug("PushNotification. Id = " + notificationRequest?.Id);
        }

        public void RemoveNotification(string notificationId)
        {
            this.Logger<NotificationCenterCommandsBase>().Debug("RemoveNotification. id = " + notificationId);

            BeginInvoke(
            () =>
                    {
                        // Dropped from the deferred queue first, so that a later dialog close
                        // cannot show a tile that was removed.
                        this.notificationsToShowLater.RemoveAll(r => r.Id == notificationId);

                        var notification = this.notificationCenter.Notifications.FirstOrDefault(c => c.Id == notificationId);

                        if (notification != null)
                        {
                            this.notificationCenter.RemoveNotification(notification);

                            // Both timers are cleaned so that their Elapsed handlers no longer
                            // look for a tile that has left the center.
                            this.RemoveAndCleanupOpeningTimer(notification);
                            this.RemoveAndCleanupClosingTimer(notification);

                            // When the last visible tile goes, the center closes, which also
                            // removes the timers of every other tile.
                            if (!this.notificationCenter.Notifications.Any(x => x.Visible))
                            {
                                this.CloseNotificationCenter();
                            }
                        }
                    }, DispatcherPriority.Normal);

            // Unlike in PushNotification, the refresh is requested from the calling thread,
            // outside the queued removal.
            this.RefreshCommandsStates();
        }

        /// <summary>
        /// Reacts only when Left or Right differs from the tile's current side; unchanged side info
        /// is just logged. When the center cannot open, the new side is still stored but nothing is
        /// scheduled.
        /// </summary>
        private void UpdateNotification(NotificationTileCommand existingNotification, NotificationRequest notificationRequest)
        {
            // A null Side becomes a default Sideable<bool>, so the comparison below never sees
            // null from the request.
            var side = notificationRequest.Side ?? new Sideable<bool>();

            this.Logger<NotificationCenterCommandsBase>().Debug($"UpdateNotification. Id = {existingNotification.Id}, Left = {side.Left}, Right = {side.Right}");

            if (existingNotification.Side.Left != side.Left || existingNotification.Side.Right != side.Right)
            {
                existingNotification.Side = side;

                if (this.CanOpenNotificationCenter())
                {
                    // With the center closed, every other tile is hidden so that only this one
                    // shows when its opening timer opens the center. The return skips the branch
                    // below.
                    if (!this.notificationCenter.Visible)
                    {
                        this.notificationCenter.Notifications
                            .Where(x => x.Id != existingNotification.Id)
                            .ForEach(x => x.Visible = false);

                        BeginInvoke(
                            () =>
                                {
                                    this.ShowOrScheduleNotificationWithTimers(existingNotification);
                                },
                            DispatcherPriority.Normal);
                        return;
                    }

                    // With the center already open, the tile is only rescheduled if it is hidden
                    // and the center was opened by a request; a center opened from the toolbar is
                    // left as it is.
                    if (!this.isOpenedFromToolbar && !existingNotification.Visible)
                    {
                        BeginInvoke(
                            () =>
                            {
                                this.ShowOrScheduleNotificationWithTimers(existingNotification);
                            },
                            DispatcherPriority.Normal);
                    }
                }
                else
                {
                    this.Logger<NotificationCenterCommandsBase>().Debug("UpdateNotification. Cannot open NotificationCenter");
                }

                return;
            }

            this.Logger<NotificationCenterCommandsBase>().Debug("UpdateNotification. Side info is not changed");
        }

        /// <summary>
        /// New tiles start visible. When the center is closed, the existing tiles are hidden first,
        /// so that opening shows only the newcomer.
        /// </summary>
        private void AddNotification(NotificationRequest notificationRequest)
        {
            this.Logger<NotificationCenterCommandsBase>().Debug("AddNotification. Id = " + notificationRequest.Id);

            if (!this.notificationCenter.Visible)
            {
                this.notificationCenter.Notifications.ForEach(x => x.Visible = false);
            }

            var newNotification = new NotificationTileCommand(null, this.eventAggregator)
            {
                Id = notificationRequest.Id,
                TileHeaderKey = notificationRequest.HeaderKey,
                TileDescriptionKey = notificationRequest.DescriptionKey,
                Side = notificationRequest.Side ?? new Sideable<bool>(),
                Visible = true
            };

            // The request's command becomes the tile's only subcommand, and its Executing event
            // closes the center when the command runs.
            if (notificationRequest.Command != null)
            {
                newNotification.Subcommands.Add(notificationRequest.Command);
                notificationRequest.Command.Executing += this.NotificationCommandExecuting;
            }

            this.Logger<NotificationCenterCommandsBase>().Debug($"AddNotification. Left = {newNotification.Side.Left}, Right = {newNotification.Side.Right}");

            this.notificationCenter.AddNotification(newNotification);

            // In a center opened from the toolbar, the tile is shown at once because it was added
            // with Visible true, and no timers are started.
            if (!this.isOpenedFromToolbar)
            {
                BeginInvoke(
                        () =>
                            {
                                this.ShowOrScheduleNotificationWithTimers(newNotification);
                            },
                        DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// The dialog check is made when the queued work runs, not when the request arrives.
        /// </summary>
        private void ShowOrScheduleNotificationWithTimers(NotificationTileCommand notification)
        {
            if (this.dialogsAndBannersTracker.Value.IsAnyOpen)
            {
                notificationsToShowLater.Add(notification);
                this.Logger<NotificationCenterCommandsBase>().Debug("ShowOrScheduleNotificationWithTimers. Dialog or banner open. Not opening notification " + notification.Id);
            }
            else
            {
                ShowNotificationWithTimers(notification);
            }
        }

        /// <summary>
        /// Starts only the opening timer; the tile becomes visible later, in
        /// NotificationOpeningTimerElapsed. A tile that already has an opening timer keeps it, so
        /// repeated calls do not restart the 300 ms delay.
        /// </summary>
        private void ShowNotificationWithTimers(NotificationTileCommand notification)
        {
            if (notification.OpeningTimer == null)
            {
                notification.OpeningTimer = this.timerProvider.Value.CreateDispatcherTimer(notificationOpeningDelay, DispatcherPriority.Normal);
                notification.OpeningTimer.Elapsed += this.NotificationOpeningTimerElapsed;
                notification.OpeningTimer.Start();
            }

            this.Logger<NotificationCenterCommandsBase>().Debug($"ShowNotificationWithTimers. Id = {notification.Id}");
        }

        private void NotificationCommandExecuting(object sender, EventArgs e)
        {
            this.CloseNotificationCenter();
        }

        /// <summary>
        /// Finds the tile by the timer that fired, then either defers it or starts its closing
        /// timer, makes it visible and opens the center if needed.
        /// </summary>
        private void NotificationOpeningTimerElapsed(object sender, EventArgs e)
        {
            var timer = sender as ITimer;

            var notification = this.notificationCenter.Notifications.FirstOrDefault(x => x.OpeningTimer == timer);

            // The opening timer is removed before the dialog check, so that a deferred tile gets a
            // fresh opening timer when it is replayed through ShowNotificationWithTimers, which
            // only creates one when none is set.
            RemoveAndCleanupOpeningTimer(notification);

            if (this.dialogsAndBannersTracker.Value.IsAnyOpen)
            {
                this.notificationsToShowLater.Add(notification);
                this.Logger<NotificationCenterCommandsBase>().Debug("NotificationOpeningTimerElapsed. Dialog or banner open. Not opening notification " + notification.Id);
                return;
            }

            // An existing closing timer is kept, so the 8 s countdown is not restarted.
            if (notification.ClosingTimer == null)
            {
                // No priority is passed here, unlike for the opening timer.
                notification.ClosingTimer = this.timerProvider.Value.CreateDispatcherTimer(notificationClosingDelay);
                notification.ClosingTimer.Elapsed += this.NotificationClosingTimerElapsed;
                notification.ClosingTimer.Start();
            }

            notification.Visible = true;

            // OpenNotificationCenterFromRequest may refuse; in that case it removes all timers,
            // and the tile stays marked visible in the closed center.
            if (!this.notificationCenter.Visible)
            {
                this.OpenNotificationCenterFromRequest();
            }

            this.Logger<NotificationCenterCommandsBase>().Debug($"NotificationOpeningTimerElapsed. Id = {notification.Id}");
        }

        /// <summary>
        /// Hides the tile that owns the timer and drops the timer. A timer that no tile owns any
        /// more is just unhooked and cleaned.
        /// </summary>
        private void NotificationClosingTimerElapsed(object sender, EventArgs e)
        {
            var timer = sender as ITimer;

            var notification = this.notificationCenter.Notifications.FirstOrDefault(x => x.ClosingTimer == timer);

            if (notification != null)
            {
                notification.Visible = false;
                this.RemoveAndCleanupClosingTimer(notification);
            }
            else
            {
                this.CleanupNotificationClosingTimer(timer);
            }

            // All is true on an empty collection, so the center also closes when it holds no
            // tiles.
            if (this.notificationCenter.Notifications.All(x => !x.Visible))
            {
                this.CloseNotificationCenter();
            }
        }

        /// <summary>
        /// Closing removes all timers. Opening discards the deferred queue, shows every tile and
        /// marks the center as opened from the toolbar. Timers that are already running are left in
        /// place, so a closing timer can still hide its tile.
        /// </summary>
        private void ToggleNotificationCenterFromToolBar()
        {
            if (this.notificationCenter.Visible)
            {
                this.CloseNotificationCenter();
            }
            else
            {
                notificationsToShowLater.Clear();
                this.notificationCenter.Notifications.ForEach(x => x.Visible = true);

                this.isOpenedFromToolbar = true;
                this.notificationCenter.Visible = true;
            }
        }

        /// <summary>
        /// When the center cannot open, every pending timer is dropped, so no tile is shown later
        /// by a timer.
        /// </summary>
        private void OpenNotificationCenterFromRequest()
        {
            if (!this.CanOpenNotificationCenter())
            {
                this.RemoveAllTimers();
                this.Logger<NotificationCenterCommandsBase>().Debug("OpenNotificationCenterFromRequest. Cannot open NotificationCenter");
                return;
            }

            // Marked as opened by a request, so later adds and updates keep scheduling tiles with
            // timers.
            this.isOpenedFromToolbar = false;
            this.notificationCenter.Visible = true;
            this.Logger<NotificationCenterCommandsBase>().Debug("OpenNotificationCenterFromRequest");
        }

        /// <summary>
        /// Always clears every timer and the toolbar flag. The tiles' own Visible flags are not
        /// reset here.
        /// </summary>
        private void CloseNotificationCenter()
        {
            this.RemoveAllTimers();

            this.isOpenedFromToolbar = false;

            this.notificationCenter.Visible = false;
            this.Logger<NotificationCenterCommandsBase>().Debug("CloseNotificationCenter");
        }

        /// <summary>
        /// The blacklist is checked first. For example, if ActiveOverlay equals an entry, the
        /// result is false without consulting CanExecute. Otherwise the command must be executable
        /// and the current view not busy.
        /// </summary>
        private bool CanOpenNotificationCenter()
        {
            var activeOverlay = this.navigationControl.Value.ActiveOverlay;

            if (this.OverlayBlacklist.Any(t => t == activeOverlay))
            {
                return false;
            }

            return this.CanExecute(CommandId) && !this.IsCurrentViewBusy;
        }

        private void OnToolBarCommandsRequerySuggested(ToolBarCommandsRequerySuggestedEvent e)
        {
            RefreshCommands();
        }

        /// <summary>
        /// When something opens while the center is visible, the tiles still waiting on an opening
        /// timer are queued, and then the center closes. When everything is closed again, the queue
        /// is drained front to back.
        /// </summary>
        private void OnDialogsAndBannersStateChanged(DialogsAndBannersStateChangedEvent e)
        {
            if (e.IsAnyOpen)
            {
                if (this.notificationCenter.Visible)
                {
                    // Tiles still waiting to open are shown once everything closes.
                    this.notificationsToShowLater.AddRange(this.notificationCenter.Notifications.Where(x => x.OpeningTimer != null));
                    this.CloseNotificationCenter();
                }
            }
            else
            {
                var notificationToShow = this.notificationsToShowLater.FirstOrDefault();

                // Each tile is removed before it is shown, and ShowNotificationWithTimers never
                // adds to the queue, so the loop ends once the queue is empty.
                while (notificationToShow != null)
                {
                    this.notificationsToShowLater.Remove(notificationToShow);

                    this.ShowNotificationWithTimers(notificationToShow);

                    notificationToShow = this.notificationsToShowLater.FirstOrDefault();
                }
            }

            this.Logger<NotificationCenterCommandsBase>().Debug($"OnDialogsAndBannersStateChanged. IsAnyOpen = {e.IsAnyOpen}");
        }

        /// <summary>
        /// The tile refresh is queued on the dispatcher at Normal priority rather than run inline.
        /// </summary>
        private void RefreshCommandsStates()
        {
            BeginInvoke(
                () =>
                    {
                        this.notificationCenter.Refresh();
                    }, DispatcherPriority.Normal);
        }

        private void NotificationCenterCanExecuteChanged(object sender, EventArgs e)
        {
            // close the notification center if it can't be executed (e.g. if the view busy changes)
            if (!this.notificationCenter.CanExecute(e) && this.notificationCenter.Visible)
            {
                this.CloseNotificationCenter();
            }
        }

        /// <summary>
        /// Every tile timer is stopped and unhooked, and its reference is set to null.
        /// </summary>
        private void RemoveAllTimers()
        {
            // Tiles with an opening or a closing timer are visited. ToList takes a copy because
            // the cleanup changes the tiles.
            foreach (var notification in this.notificationCenter.Notifications.Where(x => x.OpeningTimer != null || x.ClosingTimer != null).ToList())
            {
                this.RemoveAndCleanupOpeningTimer(notification);
                this.RemoveAndCleanupClosingTimer(notification);
            }
        }

        /// <summary>
        /// Null-safe, because a tile looked up by timer may be missing.
        /// </summary>
        private void RemoveAndCleanupOpeningTimer(NotificationTileCommand notification)
        {
            if (notification?.OpeningTimer != null)
            {
                this.CleanupNotificationOpeningTimer(notification.OpeningTimer);
                notification.OpeningTimer = null;
            }
        }

        private void RemoveAndCleanupClosingTimer(NotificationTileCommand notification)
        {
            if (notification?.ClosingTimer != null)
            {
                this.CleanupNotificationClosingTimer(notification.ClosingTimer);
                notification.ClosingTimer = null;
            }
        }

        /// <summary>
        /// The Elapsed handler is unhooked before Cleanup, so a late tick cannot reach this
        /// instance.
        /// </summary>
        private void CleanupNotificationOpeningTimer(ITimer timer)
        {
            if (timer != null)
            {
                timer.Elapsed -= this.NotificationOpeningTimerElapsed;
                timer.Cleanup();
            }
        }

        private void CleanupNotificationClosingTimer(ITimer timer)
        {
            if (timer != null)
            {
                timer.Elapsed -= this.NotificationClosingTimerElapsed;
                timer.Cleanup();
            }
        }

        /// <summary>
        /// Dispose (kind of)
        /// </summary>
        public void Dispose()
        {
            // Only the tile timers are released here.
            this.RemoveAllTimers();
        }
    }
}
