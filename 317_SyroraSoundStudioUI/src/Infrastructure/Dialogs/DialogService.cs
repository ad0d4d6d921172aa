namespace Syrora.SoundStudio.UI.Infrastructure.Dialogs
{
    #region

    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Autofac;

    using Syrora.SoundStudio.Registration;

    #endregion

    /// <summary>
    /// Registered as a single shared instance, so one host and at most one open dialog exist for
    /// the whole application.
    /// </summary>
    [Component(Lifecycle.Singleton, Ownership.External, new Type[] { })]
    public sealed class DialogService : IDialogService
    {
        #region Fields

        private readonly ILifetimeScope container;

        private readonly Dispatcher dispatcher;

        private Window hostWindow;

        private DialogHost dialogHost;
        #endregion

        #region Constructors and Destructors

        public DialogService(ILifetimeScope container)
        {
            // Captures the dispatcher of the constructing thread; construction must happen on the
            // UI thread or later access checks marshal to the wrong thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.container = container;
        }

        #endregion

        #region Public Methods and Operators

        public void SetDialogHost(DialogHost host)
        {
            this.dialogHost = host;

            // Listen to the parent Window closing
            this.hostWindow = Window.GetWindow(host);

            // If the host is not yet inside a window, closing the window will not close the
            // dialog.
            if (this.hostWindow == null)
            {
                return;
            }

            this.hostWindow.Closing += this.OnHostWindowClosing;
        }

        // Only one dialog may be open at a time; the argument is not used. Throws if no host has
        // been set.
        public bool CanShowDialog<T>(T dialogViewModel)
        {
            // Check if there is no dialog open at the moment
            return this.dialogHost.ViewModelContract == null;
        }

        public Task<System.Windows.Forms.DialogResult> ShowDialog<T>(T dialogViewModel = null)
            where T : DialogViewModel
        {
            // Dialogs must be shown on UI thread but may be called from any other thread
            if (!this.dispatcher.CheckAccess())
            {
                // Invoke blocks the caller until the dialog is set up on the UI thread, then hands
                // back the task that completes when it closes.
                return (Task<System.Windows.Forms.DialogResult>)this.dispatcher.Invoke(
                    new Func<T, Task<System.Windows.Forms.DialogResult>>(this.ShowDialogCore),
                    DispatcherPriority.Normal,
                    dialogViewModel);
            }

            return this.ShowDialogCore(dialogViewModel);
        }

        #endregion

        #region Methods

        private Task<System.Windows.Forms.DialogResult> ShowDialogCore<T>(T dialogViewModel = null)
            where T : DialogViewModel
        {
            // The host is set from the view once it is loaded; a call before that fails here
            // instead of with a null reference later.
            if (this.dialogHost == null)
            {
                throw new Exception(
                    "Cannot display dialog when host is not ready. Dialog call was made too early.");
            }

            if (dialogViewModel == null)
            {
                // With no view model passed in, one is resolved from the container, so T must be
                // registered.
                dialogViewModel = this.container.Resolve<T>();
            }

            // Setting the contract is what marks a dialog as open for CanShowDialog and
            // CloseDialog.
            this.dialogHost.ViewModelContract = new ViewModelPresenterContract(dialogViewModel, null);

            this.dialogHost.Visibility = Visibility.Visible;

            // Making the host a focus scope keeps keyboard focus inside the dialog while it is
            // shown.
            FocusManager.SetIsFocusScope(this.dialogHost, true);

            this.dialogHost.ViewModel.OnOpen();

            // The continuation can run on a pool thread, which is why CloseDialog marshals back to
            // the dispatcher.
            return dialogViewModel.Close.ContinueWith(
                t =>
                {
                    // When the host already closed the dialog, closing it again would call OnClose
                    // twice.
                    if (!t.Result.DialogHostAlreadyClosed)
                    {
                        this.CloseDialog();
                    }

                    return t.Result.DialogResult;
                });
        }

        /// <summary>
        ///     Closes the dialog without firing dialog <see cref="DialogViewModel.Close" /> event.
        /// </summary>
        private void CloseDialog()
        {
            // Dialogs must be shown on UI thread but may be called from any other thread
            if (!this.dispatcher.CheckAccess())
            {
                this.dispatcher.Invoke(this.CloseDialog);
                return;
            }

            // Guards against a second close, such as the window-closing path followed by the Close
            // continuation.
            if (this.dialogHost.ViewModelContract == null)
            {
                return;
            }

            // Cleanup the dialog VM (for example unsubscribe from events)
            this.dialogHost.ViewModel.OnClose();

            FocusManager.SetIsFocusScope(this.dialogHost, false);

            // Hide the dialog host
            this.dialogHost.Visibility = Visibility.Collapsed;

            // Clear the dialog VM
            this.dialogHost.ViewModelContract = null;
        }

        #endregion

        #region Methods

        private void OnHostWindowClosing(object sender, CancelEventArgs e)
        {
            // If the dialog has been cancelled by someone else
            // leave it be
            if (e.Cancel)
            {
                return;
            }

            // No open dialog, so the window may close normally.
            if (this.dialogHost.ViewModel == null)
            {
                return;
            }

            // If we can successfully close the dialog
            // then close the window, otherwise cancel the original close request
            // (prevent window from closing)
            if (this.dialogHost.ViewModel.CanClose())
            {
                // Both flags are true so the view model's continuation does not close the host
                // again; CloseDialog then closes it directly.
                this.dialogHost.ViewModel.RequestClose(true, true);
                this.CloseDialog();
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        #endregion
    }
}
