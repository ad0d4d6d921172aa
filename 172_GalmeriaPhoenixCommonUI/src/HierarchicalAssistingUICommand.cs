using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An <see cref="AssistingUICommandBase{TCommand}"/> that uses an <see cref="HierarchicalUICommand"/>
    /// to implement an user interface command with <see cref="HierarchicalUICommand.Subcommands"/>.
    /// </summary>
    public class HierarchicalAssistingUICommand : AssistingUICommandBase<HierarchicalUICommand>
    {
        /// <inheritdoc/>
        public HierarchicalAssistingUICommand(HierarchicalUICommand assistedCommand, Action execute, Func<bool> canExecute = null)
            : base(assistedCommand, execute, canExecute)
        {
        }

        /// <inheritdoc/>
        public HierarchicalAssistingUICommand(HierarchicalUICommand assistedCommand, Action execute, Func<bool> canExecute, Func<bool> isAvailable)
            : base(assistedCommand, execute, canExecute, isAvailable)
        {
        }

        /// <inheritdoc/>
        public HierarchicalAssistingUICommand(HierarchicalUICommand assistedCommand, System.Windows.Input.ICommand command)
            : base(assistedCommand, command)
        {
        }

        /// <inheritdoc/>
        public HierarchicalAssistingUICommand(HierarchicalUICommand assistedCommand, System.Windows.Input.ICommand command, Func<bool> isAvailable)
            : base(assistedCommand, command, isAvailable)
        {
        }
    }
}
