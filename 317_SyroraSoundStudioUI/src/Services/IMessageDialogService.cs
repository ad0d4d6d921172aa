/*
 * Declares a message dialog contract: CanShowDialog returns a bool, and ShowDialog takes a title,
 * instructions and any number of buttons, returning a MessageDialogButton through a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.Message;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;

namespace Syrora.SoundStudio.UI.Services
{
    public interface IMessageDialogService
    {
        bool CanShowDialog();

        Task<MessageDialogButton> ShowDialog(string title, string instructions, params MessageDialogButton[] buttons);

    }
}
