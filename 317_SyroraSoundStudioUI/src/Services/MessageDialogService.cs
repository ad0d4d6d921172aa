/*
 * Shows a message dialog with a title, instructions and buttons through the general dialog
 * service, and returns the button that was chosen. A button carries a title and, in its generic
 * form, a payload that the caller can read back from the returned button.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.Message;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;

namespace Syrora.SoundStudio.UI.Services
{
    public class MessageDialogButton
    {
        public MessageDialogButton(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    public class MessageDialogButton<T> : MessageDialogButton
    {
        public MessageDialogButton(string title, T content)
            : base(title)
        {
            Content = content;
        }

        public T Content { get; }
    }

    [Component(Lifecycle.Transient, Ownership.External)]
    public sealed class MessageDialogService : IMessageDialogService
    {
        private readonly IDialogService dialogService;

        public MessageDialogService(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public bool CanShowDialog()
        {
            // The dialog service is asked about an empty model built only for this check.
            var dialogVm = new MessageDialogVm(string.Empty, string.Empty, new List<MessageDialogButton>());
            return dialogService.CanShowDialog(dialogVm);
        }

        public Task<MessageDialogButton> ShowDialog(string title, string instructions, params MessageDialogButton[] buttons)
        {
            var dialogVm = new MessageDialogVm(title, instructions, buttons);
            // ContinueWith runs even when the show task faults or is cancelled, so the result is
            // then whatever ChosenButton holds.
            return dialogService.ShowDialog(dialogVm).ContinueWith(_ => dialogVm.ChosenButton);
        }
    }
}
