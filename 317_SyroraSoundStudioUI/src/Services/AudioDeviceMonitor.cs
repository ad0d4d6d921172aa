/*
 * Watches for the current audio device being disconnected and, once Start has run, stops playback
 * and shows a change-device prompt on the UI thread. The prompt is a modal dialog from the dialog
 * service when it can show one; otherwise it is an embedded view model placed on ChangeDeviceHost,
 * which must be set first. IsChangeDeviceDialogBeingDisplayed is the shared state that keeps a
 * second disconnect from opening another prompt. The same flag cancels closing of the host's
 * window while a prompt is up. Stop disposes the event subscription.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.ChangeDevice;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Pages.Settings;
using ReactiveUI;
using WinForms = System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Services
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public sealed class AudioDeviceMonitor : IAudioDeviceMonitor
    {
        private readonly Dispatcher dispatcher;
        private readonly IAudioDeviceService audioDeviceService;
        private readonly IDialogService dialogService;
        private readonly INavigationService navigationService;
        private readonly IPlayerRemoteControl player;
        private readonly ChangeDeviceDialogVm changeDeviceDialogVm;
        private readonly Containers.ChangeDeviceVm changeDeviceVm;

        private IDisposable currentDeviceSubscription;

        private IChangeDeviceHost changeDeviceHost;
        private Window changeDeviceHostWindow;

        public AudioDeviceMonitor(IAudioDeviceService audioDeviceService, IDialogService dialogService, INavigationService navigationService, ChangeDeviceDialogVm changeDeviceDialogVm, Containers.ChangeDeviceVm changeDeviceVm, IPlayerRemoteControl player)
        {
            // Captures the dispatcher of the constructing thread; EnsureDialogDisplayed later
            // marshals onto this thread, so the prompt runs wherever the monitor was created.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.audioDeviceService = audioDeviceService;
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.changeDeviceDialogVm = changeDeviceDialogVm;
            this.changeDeviceVm = changeDeviceVm;
            this.player = player;
            this.IsChangeDeviceDialogBeingDisplayed = false;
        }

        public IChangeDeviceHost ChangeDeviceHost
        {
            get => this.changeDeviceHost;
            set
            {
                // Assigning the same host again returns here, so the Closing handler is never
                // attached twice to one window.
                if (ReferenceEquals(this.changeDeviceHost, value))
                {
                    return;
                }

                // The previous window is unhooked before switching, so it no longer consults the
                // flag when it closes.
                if (this.changeDeviceHostWindow != null)
                {
                    this.changeDeviceHostWindow.Closing -= this.OnChangeDeviceHostWindowClosing;
                    this.changeDeviceHostWindow = null;
                }

                this.changeDeviceHost = value;

                if (this.changeDeviceHost != null)
                {
                    // Window.GetWindow needs a DependencyObject, so any other host type throws; by
                    // this point the field already holds the new value.
                    if (!(this.changeDeviceHost is DependencyObject obj))
                    {
                        throw new Exception($"{nameof(this.ChangeDeviceHost)} should be a dependency object.");
                    }

                    // GetWindow returns null for an element not yet in a window; no Closing hook
                    // is attached in that case.
                    this.changeDeviceHostWindow = Window.GetWindow(obj);
                    if (this.changeDeviceHostWindow != null)
                    {
                        this.changeDeviceHostWindow.Closing += this.OnChangeDeviceHostWindowClosing;
                    }
                }
            }
        }

        public bool IsChangeDeviceDialogBeingDisplayed { get; private set; }

        public void Start()
        {
            // The disconnect event is moved onto RxApp's main-thread scheduler before
            // OnCurrentDeviceDisconnected runs; the subscription is kept only so Stop can dispose
            // it.
            this.currentDeviceSubscription = 
                Observable.FromEventPattern(x => this.audioDeviceService.CurrentDeviceDisconnected += x, x => this.audioDeviceService.CurrentDeviceDisconnected -= x)
                          .ObserveOn(RxApp.MainThreadScheduler)
                          .Subscribe(this.OnCurrentDeviceDisconnected);
        }

        public void Stop()
        {
            this.currentDeviceSubscription?.Dispose();
            this.currentDeviceSubscription = null;
        }

        private void OnCurrentDeviceDisconnected(System.Reactive.EventPattern<object> e)
        {
            // Sound and scene playback are stopped on every disconnect, even when a prompt is
            // already showing and EnsureDialogDisplayed returns at once.
            this.player.StopSound();
            this.player.StopScene(true);

            this.EnsureDialogDisplayed();
        }

        private void EnsureDialogDisplayed()
        {
            // This check comes before the dispatcher hop, so a repeated call returns without
            // marshalling.
            if (this.IsChangeDeviceDialogBeingDisplayed)
            {
                return;
            }

            if (!this.dispatcher.CheckAccess())
            {
                // Invoke runs the method again synchronously on the captured thread, where
                // CheckAccess passes and the rest of the body runs.
                this.dispatcher.Invoke(this.EnsureDialogDisplayed);
                return;
            }

            // The flag is set before either path is taken, so a disconnect that arrives while the
            // prompt is open stops at the first check.
            this.IsChangeDeviceDialogBeingDisplayed = true;
            // When the dialog service cannot show the dialog, the prompt is embedded in
            // ChangeDeviceHost instead.
            if (!this.dialogService.CanShowDialog(this.changeDeviceDialogVm))
            {
                if (this.ChangeDeviceHost == null)
                {
                    throw new Exception($"{nameof(this.ChangeDeviceHost)} has not been set!");
                }
                // A host that already has a change-device view model gets nothing more.
                if (this.ChangeDeviceHost.ChangeDeviceVm != null)
                {
                    return;
                }
                // The handler is attached before opening, and OnChangeDeviceVmCloseRequested
                // undoes these three steps when the embedded view asks to close.
                this.changeDeviceVm.CloseRequested += this.OnChangeDeviceVmCloseRequested;
                this.changeDeviceVm.OnOpen();
                this.ChangeDeviceHost.ChangeDeviceVm = this.changeDeviceVm;
                return;
            }
            
            // The continuation runs on the UI scheduler; the flag resets whatever the answer,
            // and only Yes leads to the calibration page in settings.
            this.dialogService.ShowDialog(this.changeDeviceDialogVm).ContinueWith(async x =>
            {
                this.IsChangeDeviceDialogBeingDisplayed = false;
                if (x.Result == WinForms.DialogResult.Yes)
                {
                    NavigationService.NavigationResult navResult = await navigationService.NavigateToPage<SettingsPageVm>();
                    // Navigation may fail, and the as-cast skips calibration unless the new view
                    // model really is a SettingsPageVm.
                    if (navResult.Succeded)
                    {
                        (navResult.NewViewModel as SettingsPageVm)?.NavigateToCalibration();
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
            
        }

        private void OnChangeDeviceVmCloseRequested(object sender, EventArgs e)
        {
            // Detaching first means a second CloseRequested from the same view model does not run
            // this cleanup again.
            this.changeDeviceVm.CloseRequested -= this.OnChangeDeviceVmCloseRequested;
            this.changeDeviceVm.OnClose();
            this.ChangeDeviceHost.ChangeDeviceVm = null;

            // Clearing the flag last lets the next disconnect show a prompt and lets the host
            // window close again.
            this.IsChangeDeviceDialogBeingDisplayed = false;
        }

        private void OnChangeDeviceHostWindowClosing(object sender, CancelEventArgs e)
        {
            // A cancel already set by another handler is kept.
            if (e.Cancel)
            {
                return;
            }

            // Closing is blocked exactly while a prompt is up: flag true gives Cancel true, and
            // flag false lets the window close.
            e.Cancel = this.IsChangeDeviceDialogBeingDisplayed;
        }
    }
}
