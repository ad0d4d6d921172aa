/*
 * Immutable wrapper around a service-level MessageDialogButton that adds the flags a view needs to
 * bind the button as the default (Enter) or cancel (Esc) action.
 */
using ReactiveUI;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Dialogs.Message
{
    public sealed class MessageDialogButtonVm : ReactiveObject
    {
        public MessageDialogButtonVm(MessageDialogButton button, bool isDefault, bool isCancel)
        {
            Button = button;
            IsDefault = isDefault;
            IsCancel = isCancel;
        }

        public MessageDialogButton Button { get; }

        public string Title => Button.Title;

        public bool IsDefault { get; }

        public bool IsCancel { get; }
    }
}
