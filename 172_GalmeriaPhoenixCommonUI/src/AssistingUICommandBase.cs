using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An <see cref="UICommand"/> that implements an user interface command
    /// by decorating an <typeparamref name="TCommand"/>.
    /// </summary>
    /// <remarks>
    /// The <see cref="IsChecked"/> property is rerouted to the decored
    /// <see cref="AssistedCommand"/>.
    /// </remarks>
    /// <typeparam name="TCommand">The decorated type.</typeparam>
    public class AssistingUICommandBase<TCommand> : UICommand
        where TCommand : IUICommand
    {
        /// <inheritdoc/>
        public bool IsChecked
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                // The local value is stored first and then copied onto the assisted command. The
                // copy is one way only: the getter reads the local value, so a change made
                // directly on AssistedCommand.IsChecked is not reflected here.
                SetBackingValue(value);
                // Guards writes made before the assisted command is assigned.
                if (AssistedCommand != null)
                {
                    AssistedCommand.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// Gets the assisted command.
        /// </summary>
        /// <seealso cref="AssistingUICommand"/>
        /// <seealso cref="HierarchicalAssistingUICommand"/>
        public TCommand AssistedCommand
        {
            get { return GetBackingValue<TCommand>(); }
            // Private, so the only assignment path is SetAssistedCommand.
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Every constructor calls this after the base constructor has run. A null assisted command
        /// therefore fails construction with ArgumentNullException.
        /// </summary>
        private void SetAssistedCommand(TCommand command)
        {
            if (command is null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            AssistedCommand = command;
        }

        /// <inheritdoc/>
        public AssistingUICommandBase(TCommand assistedCommand, Action execute, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
            SetAssistedCommand(assistedCommand);
        }

        /// <inheritdoc/>
        public AssistingUICommandBase(TCommand assistedCommand, Action execute, Func<bool> canExecute, Func<bool> isAvailable)
            : base(execute, canExecute, isAvailable)
        {
            SetAssistedCommand(assistedCommand);
        }

        /// <inheritdoc/>
        public AssistingUICommandBase(TCommand assistedCommand, System.Windows.Input.ICommand command)
            : base(command)
        {
            SetAssistedCommand(assistedCommand);
        }

        /// <inheritdoc/>
        public AssistingUICommandBase(TCommand assistedCommand, System.Windows.Input.ICommand command, Func<bool> isAvailable)
            : base(command, isAvailable)
        {
            SetAssistedCommand(assistedCommand);
        }

        /// <inheritdoc/>
        public bool IsEnabled => AssistedCommand != null && AssistedCommand.IsEnabled;
    }
}
