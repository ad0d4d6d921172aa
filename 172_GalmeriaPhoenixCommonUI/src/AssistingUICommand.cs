using System;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An <see cref="AssistingUICommandBase{TCommand}"/> that uses an <see cref="UICommand"/>
    /// to implement an user interface command.
    /// </summary>
    public class AssistingUICommand : AssistingUICommandBase<UICommand>
    {
        /// <inheritdoc/>
        public AssistingUICommand(UICommand assistedCommand, Action execute, Func<bool> canExecute = null)
            : base(assistedCommand, execute, canExecute)
        {
        }

        /// <inheritdoc/>
        public AssistingUICommand(UICommand assistedCommand, Action execute, Func<bool> canExecute, Func<bool> isAvailable)
            : base(assistedCommand, execute, canExecute, isAvailable)
        {
        }

        /// <inheritdoc/>
        public AssistingUICommand(UICommand assistedCommand, System.Windows.Input.ICommand command)
            : base(assistedCommand, command)
        {
        }

        /// <inheritdoc/>
        public AssistingUICommand(UICommand assistedCommand, System.Windows.Input.ICommand command, Func<bool> isAvailable)
            : base(assistedCommand, command, isAvailable)
        {
        }
    }
}
