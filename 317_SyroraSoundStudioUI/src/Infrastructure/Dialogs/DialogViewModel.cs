using System;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Forms;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Infrastructure.Dialogs
{
    /// <summary>
    /// Outcome of a dialog. DialogHostAlreadyClosed tells the caller whether the host has already
    /// been taken down.
    /// </summary>
    public struct DialogViewModelResult
    {
        public DialogViewModelResult(bool dialogHostAlreadyClosed, DialogResult dialogResult)
        {
            this.DialogHostAlreadyClosed = dialogHostAlreadyClosed;
            this.DialogResult = dialogResult;
        }

        public bool DialogHostAlreadyClosed { get; }

        public DialogResult DialogResult { get; }
    }
    /// <summary>
    /// Base class for all dialog view models
    /// </summary>
    public abstract class DialogViewModel : ReactiveObject
    {
        private TaskCompletionSource<DialogViewModelResult> closeCompletionSource;

        /// <summary>
        /// Ensures the close task is completed only once per open, even if close is requested
        /// repeatedly.
        /// </summary>
        private bool resultOnTaskCompletionSourceAlreadySet;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogViewModel" /> class.
        /// </summary>
        protected DialogViewModel()
        {
            CloseCommand = ReactiveCommand<object>.Create();
            CloseCommand.Subscribe(_ => RequestClose());
            resultOnTaskCompletionSourceAlreadySet = false;
        }

        /// <summary>
        /// Gets the Task which represents Result reached by user interaction with this viewModel.
        /// </summary>
        /// <value>
        /// The dialog result.
        /// </value>
        public virtual Task<DialogViewModelResult> Close => this.closeCompletionSource.Task;

        /// <summary>
        /// Gets the Command executed on closing the window by user.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public ReactiveCommand<object> CloseCommand { get; }

        /// <summary>
        /// Gets or sets the result of modal open.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public DialogResult Result { get; protected set; }

        /// <summary>
        /// Generates this.Close task to notify that this DialogViewModel is not needed anymore and dialog should be closed.
        /// </summary>
        public void RequestClose(bool forceClose = false, bool dialogHostAlreadyClosed = false)
        {
            // OnOpen must be called first: the completion source is null before that and after
            // OnClose, and locking on null throws.
            lock (this.closeCompletionSource)
            {
                if (this.resultOnTaskCompletionSourceAlreadySet)
                {
                    return;
                }

                // A forced close skips the CanClose veto.
                if (!forceClose && !this.CanClose())
                {
                    return;
                }

                // Closing without a result chosen counts as Cancel.
                if (this.Result == DialogResult.None)
                {
                    this.Result = DialogResult.Cancel;
                }

                this.resultOnTaskCompletionSourceAlreadySet = true;
                this.closeCompletionSource.SetResult(new DialogViewModelResult(dialogHostAlreadyClosed, this.Result));
            }
        }

        /// <summary>
        /// This method should be override it internal view model state should be prepared as open is called.
        /// </summary>
        public virtual void OnOpen()
        {
            // Each open gets a fresh task, so awaiting Close after a reopen waits for the new
            // session.
            this.resultOnTaskCompletionSourceAlreadySet = false;
            this.closeCompletionSource = new TaskCompletionSource<DialogViewModelResult>();
        }

        /// <summary>
        /// This method should be override it internal view model state should be prepared as close is called
        /// </summary>
        public virtual void OnClose()
        {
            this.closeCompletionSource = null;
        }

        /// <summary>
        /// Called by view to check weather or dialog could be closed
        /// </summary>
        /// <returns><c>false</c> if the dialog cannot be closed</returns>
        public virtual bool CanClose()
        {
            return true;
        }
    }
}
