using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [ExportAttribute("NewUIThreadPopupHandler", typeof(IPopupWindowAction), IsSingleton = true)]
    internal partial class NewUIThreadPopupWindowAction : PopupWindowAction
    {
        /// <summary>
        /// Lazy so resource and thread managers are only resolved when a window is first shown.
        /// </summary>
        private readonly Lazy<IUiResourceManager> uiResourceManager;
        private readonly Lazy<INewUIThreadResourcesManager> newUIThreadResourcesManager;

        [ImportingConstructor]
        internal NewUIThreadPopupWindowAction(
            IEventAggregator eventAggregator,
            IHostWindowFactory hostWindowFactory,
            IWindowInteroperabilityHelper windowHelper,
            Lazy<IUiResourceManager> uiResourceManager,
            Lazy<INewUIThreadResourcesManager> newUIThreadResourcesManager)
            : base(eventAggregator, hostWindowFactory, windowHelper, null)
        {
            this.uiResourceManager = uiResourceManager;
            this.newUIThreadResourcesManager = newUIThreadResourcesManager;
        }

        private static partial class NativeMethods
        {
            public enum WindowIndex
            {
                GWL_HWNDPARENT = -8
            }

            [DllImport("user32.dll")]
            private static extern int SetWindowLong(IntPtr hwnd, WindowIndex index, int newStyle);

            public static IntPtr GetHandle(Window window)
            {
                var windowInteropHelper = new WindowInteropHelper(window);
                return windowInteropHelper.Handle;
            }
        }

        /// <summary>
        /// Each extra interface thread's window must be closed on its own dispatcher; Close is
        /// queued, not awaited, since blocking here could wait on a thread that is shutting down.
        /// </summary>
        public override void CleanupOnApplicationShutdown()
        {
            base.CleanupOnApplicationShutdown();

            // To avoid deadlock during closing application if any additional UI thread with dialog still exist we need to close them:
            additionalUIThreadsInfo.Values.ToArray().ForEach(info =>
            {
#pragma warning disable // Call is not awaited
                info.Window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    info.Window.Close();
                }));
#pragma warning restore
            });
        }

        protected override IPhoenixWindow GetWrapperWindow(IPhoenixNotification notification)
        {
            return GetDefaultWindow(notification);
        }

        /// <summary>
        /// Runs on the dispatcher of the thread that asked for the notification; if that thread has
        /// no dispatcher, nothing is shown and the callback never runs.
        /// </summary>
        public override void Show(IPhoenixNotification phoenixNotification, Action callback)
        {
            Dispatcher dispatcher = Dispatcher.FromThread(phoenixNotification.Thread);
            dispatcher?.BeginInvoke(
                new Action(
                    () =>
                    {
                        var parentHandle = this.AppWindowHandle;
                        // Only one window is allowed per extra interface thread; a second request
                        // on the same thread throws.
                        if (additionalUIThreadsInfo.ContainsKey(dispatcher.Thread.ManagedThreadId))
                        {
                            throw new InvalidOperationException(
                                "Unable to show another window on existing NewUIThread. This is not supported!");
                        }

                        IPhoenixWindow window = this.GetWindow(phoenixNotification);
                        // The parent thread id is captured here, on the requesting thread, before
                        // the window is shown.
                        IntPtr parentUIThreadId = global::Galmeria.Phoenix.CommonUI.NativeMethods.GetCurrentThreadId();
                        additionalUIThreadsInfo[dispatcher.Thread.ManagedThreadId] =
                            new NewUIThreadInfo(window, parentHandle, parentUIThreadId, callback);

                        this.ShowWindow(window, true);
                    }));
        }

        /// <summary>
        /// Windows on other threads are never returned as owner candidates, so the popup is owned
        /// only through the native handle set later.
        /// </summary>
        protected override IPhoenixWindow[] FindAllWindows()
        {
            if (additionalUIThreadsInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
            {
                throw new InvalidOperationException(
                    "Unable to show another window on existing NewUIThread. This is not supported!");
            }

            return new IPhoenixWindow[0];
        }

        protected override void OnPreShowWindow(IPhoenixWindow wrapperWindow)
        {
            // Captured now because the Closed handler uses this id for cleanup after the window is
            // gone.
            int threadId = Thread.CurrentThread.ManagedThreadId;
            wrapperWindow.Resources.MergedDictionaries.Add(
                this.uiResourceManager.Value.GetMergedResourceDictionaryNoCache(
                    true,
                    null,
                    null,
                    null,
                    null,
                    null));

            // Fortunately the locking when creating drag adorner seems to exist only when using Prism as the commented example
            // can be run individually without locking issue. To my best knowledge the problem is caused by InteractionRequest.RegisterInteractionRequest.
            // Namely, by tracking visual tree through registered TriggerAction. During DragEnter the WPF internal mechanism calls GetHitResultDelegate
            // which leads to RegisteredInteractionRequestTrigger[+<>c__DisplayClass15_0].TreeRaycastCallback which further leads to
            // TriggerAction.GetAssociatedObject. The GetAssociatedObject locks refernceLock (object) and it is the lock we have in stack traces.
            WalkResourceDictionaryUnderCompositionEngineLock(wrapperWindow.Resources);

            this.newUIThreadResourcesManager.Value.StoreResourcesForNewUIThread(threadId, wrapperWindow.Resources);

            // Placed far off screen until shown; the base action may reposition it later.
            wrapperWindow.Left = int.MinValue;
            NewUIThreadInfo info = additionalUIThreadsInfo[threadId];
            // The owner can only be set once the native handle exists, which is why this waits for
            // SourceInitialized.
            wrapperWindow.SourceInitialized += (s, e) =>
            {
                // Get a handle for the Popup window
                NativeMethods.SetOwnerWindowMultithread(NativeMethods.GetHandle(wrapperWindow.AsWindow), info.OwnerHandle);
            };

            // Order matters: the callback runs first, then the thread entry and stored resources
            // are removed and the dispatcher is shut down, ending this interface thread. The
            // resources are cleared last.
            wrapperWindow.Closed += (s, e) =>
            {
                info.Callback();
                PopupWindowAction.additionalUIThreadsInfo.Remove(threadId);
                this.newUIThreadResourcesManager.Value.RemoveResourcesForNewUIThread(threadId);
                wrapperWindow.Dispatcher.InvokeShutdown();

                wrapperWindow.Resources.MergedDictionaries.Clear();
                wrapperWindow.Resources.Clear();
                wrapperWindow.Resources = null;
            };
        }

        /// <summary>
        /// If the internal lock type or Acquire method cannot be found, the walk still runs without
        /// the lock and a warning is logged.
        /// </summary>
        private static void WalkResourceDictionaryUnderCompositionEngineLock(ResourceDictionary resources)
        {
            // Note:
            // Locking here is a hack and currently needed here only for V1 Prism due to https://github.com/PrismLibrary/Prism/issues/1583
            // If this hack needs to be discarded then we can use ref-counting per uiThread with saving resources under uiThread + transferring
            // them on different thread when wrapper window starts (potentially resources freed on thread different than they were saved).
            var compositionEngineLockType = Type.GetType(
                "System.Windows.Media.Composition.CompositionEngineLock, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            var acquireMethodInfo = compositionEngineLockType?.GetMethod(
                "Acquire",
                BindingFlags.Static | BindingFlags.NonPublic);
            // The using statement accepts a null resource, so a failed acquire does not throw
            // here.
            using (var compositionEngineLock = (IDisposable)acquireMethodInfo?.Invoke(null, new object[] { }))
            {
                if (compositionEngineLock is null)
                {
                    typeof(NewUIThreadPopupWindowAction).Logger().Warn(
                        "Acquiring CompositionEngineLock (which is internal to PresentationCore.dll) by reflection failed. Please fix this HACK as it may cause deadlock.");
                }

                WalkResourceDictionary(resources);
            }
        }

        /// <summary>
        /// Walks iteratively with a stack so deeply nested merged dictionaries cannot overflow the
        /// call stack.
        /// </summary>
        private static void WalkResourceDictionary(ResourceDictionary resources)
        {
            var resourcesStack = new Stack<ResourceDictionary>();
            resourcesStack.Push(resources);

            while (resourcesStack.Count > 0)
            {
                ResourceDictionary resourceDictionary = resourcesStack.Pop();
                // Enumerating forces every deferred resource to be created; the loop body is empty
                // on purpose.
                foreach (object _ in resourceDictionary)
                {
                }

                foreach (ResourceDictionary mergedDictionary in resourceDictionary.MergedDictionaries)
                {
                    resourcesStack.Push(mergedDictionary);
                }
            }
        }

        protected override void OnPostShowWindow(IPhoenixWindow wrapperWindow)
        {
        }
    }
}
