/*
 * Generic message dialog view model that shows a title and instructions with a row of buttons. It
 * marks at most one button as default and one as cancel. It records the pressed button in
 * ChosenButton before asking to close.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Dialogs.Message
{
    public sealed class MessageDialogVm : DialogViewModel
    {
        private MessageDialogButton chosenButton;

        public MessageDialogVm(
            string title,
            string instructions,
            IList<MessageDialogButton> buttons)
        {
            this.Title = title;
            this.Instructions = instructions;
            this.Buttons = CreateButtonsVm(buttons);
            this.ChooseButtonCommand = ReactiveCommand<object>.Create();
            // Each execution's parameter is cast to MessageDialogButtonVm, so the view must pass
            // the clicked button's view model; any other value throws InvalidCastException.
            this.ChooseButtonCommand.Subscribe((parameter) => OnChooseButtonCommand((MessageDialogButtonVm)parameter));
        }

        public string Title { get; }

        public string Instructions { get; }

        public IReadOnlyCollection<MessageDialogButtonVm> Buttons { get; }

        public MessageDialogButton ChosenButton
        {
            get => this.chosenButton;
            private set => this.RaiseAndSetIfChanged(ref this.chosenButton, value);
        }

        public ReactiveCommand<object> ChooseButtonCommand { get; }

        public override bool CanClose()
        {
            // Returns false regardless of state or of whether a button has been chosen.
            return false;
        }

        private void OnChooseButtonCommand(MessageDialogButtonVm button)
        {
            this.ChosenButton = button.Button;
            this.RequestClose(true, false);
        }

        private IReadOnlyCollection<MessageDialogButtonVm> CreateButtonsVm(IList<MessageDialogButton> serviceButtons)
        {
            // Builds one view model per button and keeps their order. For three buttons, index 0
            // is default, index 2 is cancel and index 1 is neither. A single button is default but
            // not cancel, and an empty list yields an empty array.
            var viewModels = new MessageDialogButtonVm[serviceButtons.Count];

            for (var i = 0; i < serviceButtons.Count; ++i)
            {
                var button = serviceButtons[i];
                if (i == 0)
                {
                    // Only the first button can be choosen using ENTER key.
                    viewModels[i] = new MessageDialogButtonVm(button, isDefault: i == 0, isCancel: false);
                }
                else
                {
                    // Only the last button can be choosen using ESC key.
                    viewModels[i] = new MessageDialogButtonVm(button, isDefault: false, isCancel: serviceButtons.Count > 1 && i == serviceButtons.Count - 1);
                }
            }

            return viewModels;
        }
    }
}
