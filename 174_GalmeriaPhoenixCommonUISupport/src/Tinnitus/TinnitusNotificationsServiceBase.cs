/*
 * Shows tinnitus notifications at most once per preference instance, with each platform supplying
 * the actual display through the four abstract Show methods. A request goes into a private queue,
 * and then CanShow decides whether the notification applies. CanShow reads a "was shown" flag from
 * the preference manager and asks the tinnitus or client support services about the fitting
 * session. Show sets that flag before it calls the platform display, so a later request for the
 * same kind and instance is refused. ExitingMuted keeps no flag and is shown every time the
 * session is muted.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.Tinnitus
{
    // Abstract Notification service. This is to handle the view for each platform independently
    // from this one. For example: for WPF, a window shows the message. OR for Touchscreen, it is
    // dependent on the firmware requests

    public abstract class TinnitusNotificationsServiceBase : ITinnitusNotificationsService
    {
        /// <summary>
        /// The dependencies are Lazy, so none of these services is resolved until the first queued
        /// request runs a check.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IClientSupport> clientSupport;
        /// <summary>
        /// Serializes notification work for this instance. A request made while another request is
        /// being processed, for example from inside a Show override, waits in the queue until the
        /// current one finishes.
        /// </summary>
        private readonly SequentialProcessingQueue queue = new SequentialProcessingQueue();

        [ImportingConstructor]
        public TinnitusNotificationsServiceBase(
            Lazy<IClientSupport> clientSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<ITinnitusSupport> tinnitusSupport)
        {
            this.clientSupport = clientSupport;
            this.preferenceManager = preferenceManager;
            this.tinnitusSupport = tinnitusSupport;
        }

        /// <summary>
        /// The kinds are checked and shown one after another in the given order, each inside the
        /// same queued action. The check for a later kind therefore runs after the display and flag
        /// write for an earlier kind. An empty array queues an action that does nothing.
        /// </summary>
        public void RequestNotifications(string fittingSessionId, string instance, params TinnitusNotificationKind[] dialogKinds)
        {
            queue.Execute(() =>
            {
                foreach (var kind in dialogKinds)
                {
                    if (CanShow(fittingSessionId, instance, kind))
                    {
                        Show(kind, instance);
                    }
                }
            });
        }

        /// <summary>
        /// This is the single-kind form of RequestNotifications and follows the same queued
        /// check-then-show path.
        /// </summary>
        public void RequestNotification(string fittingSessionId, string instance, TinnitusNotificationKind kind)
        {
            queue.Execute(() =>
            {
                if (CanShow(fittingSessionId, instance, kind))
                {
                    Show(kind, instance);
                }
            });
        }

        /// <summary>
        /// A notification is allowed only when its flag for this instance is unset and the session
        /// condition holds. The &amp;&amp; order means the preference is read first and the
        /// services are called only when the flag is false. Any kind without a case returns false,
        /// so it never reaches Show through these methods.
        /// </summary>
        private bool CanShow(string fittingSessionId, string instance, TinnitusNotificationKind kind)
        {
            switch (kind)
            {
                case TinnitusNotificationKind.SafetyVolumeLevelExceeded:
                    return !preferenceManager.Value.GetPreference<bool>(new PreferencePath { Category = "Tinnitus", Element = "WasSafetyLevelExceeded", Instance = instance }) &&
                           tinnitusSupport.Value.IsSafetyLevelExceededOnAnyProgram(fittingSessionId, atMaxVolumeControl: false);

                case TinnitusNotificationKind.AgeWarning:
                    return !preferenceManager.Value.GetPreference<bool>(new PreferencePath { Category = "Tinnitus", Element = "WasAgeWarningAlreadyShown", Instance = instance }) &&
                           tinnitusSupport.Value.IsTinnitusOn(fittingSessionId, ProgramSlot.P1) &&
                           clientSupport.Value.IsClientUnder18(fittingSessionId);

                // This kind has no stored flag, so it passes whenever the session reports muted,
                // on every request.
                case TinnitusNotificationKind.ExitingMuted:
                   return  tinnitusSupport.Value.IsTinnitusMuted(fittingSessionId);

                case TinnitusNotificationKind.ReadOnlyWarning:
                   return !preferenceManager.Value.GetPreference<bool>(new PreferencePath { Category = "Tinnitus", Element = "WasReadOnlyWarningAlreadyShown", Instance = instance }) &&
                          tinnitusSupport.Value.IsTinnitusReadOnly(fittingSessionId);
            }

            return false;
        }

        /// <summary>
        /// Each flag is written before the platform display runs. If an override throws, the
        /// notification is still recorded as shown.
        /// </summary>
        private void Show(TinnitusNotificationKind kind, string instance)
        {
            switch (kind)
            {
                case TinnitusNotificationKind.SafetyVolumeLevelExceeded:
                    preferenceManager.Value.SetPreference(new PreferencePath { Category = "Tinnitus", Element = "WasSafetyLevelExceeded", Instance = instance }, true, null);
                    ShowSafetyVolumeLevelExceeded();
                    break;

                case TinnitusNotificationKind.AgeWarning:
                    preferenceManager.Value.SetPreference(new PreferencePath { Category = "Tinnitus", Element = "WasAgeWarningAlreadyShown", Instance = instance }, true, null);
                    ShowAgeWarning();
                    break;

                case TinnitusNotificationKind.ExitingMuted:
                    ShowExitingMuted();
                    break;

                case TinnitusNotificationKind.ReadOnlyWarning:
                    preferenceManager.Value.SetPreference(new PreferencePath { Category = "Tinnitus", Element = "WasReadOnlyWarningAlreadyShown", Instance = instance }, true, null);
                    ShowReadOnlyWarning();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(kind), (object)kind, null);
            }
        }

        /// <summary>
        /// Subclasses implement these to present each notification on their platform. They take no
        /// session or instance arguments.
        /// </summary>
        protected abstract void ShowExitingMuted();
        protected abstract void ShowAgeWarning();
        protected abstract void ShowSafetyVolumeLevelExceeded();
        protected abstract void ShowReadOnlyWarning();

        private sealed class SequentialProcessingQueue
        {
            private readonly Queue<Action> actions = new Queue<Action>();
            private bool isProcessing;

            public void Execute(Action action)
            {
                actions.Enqueue(action);
                ProcessQueuedActions();
            }

            private void ProcessQueuedActions()
            {
                // This flag turns a reentrant Execute call into enqueue-only, so the outer while
                // loop picks up the new action after the current one returns.
                if (!isProcessing)
                {
                    isProcessing = true;
                    while (actions.Count > 0)
                    {
                        var action = actions.Dequeue();
                        action();
                    }
                    isProcessing = false;
                }
            }
        }
    }
}
