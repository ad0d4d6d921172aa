/*
 * Holds Bluetooth commands in reverse order, with the head command stored last. AddCommandAtHead
 * appends, FirstCommand reads the last element, and RemainingCommands reverses the list and skips
 * that head, so all three agree on order.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
    internal class ExecuteAction : IExecuteAction
    {
        private readonly IList<BluetoothCommand> commands;

        public ExecuteAction()
            : this(new List<BluetoothCommand>())
        {
        }

        public ExecuteAction(BluetoothCommand command)
            : this(new List<BluetoothCommand> { command })
        {
        }

        public ExecuteAction(IList<BluetoothCommand> commands)
        {
            // The given list is kept by reference, so changes the caller makes to it show through
            // Commands.
            this.commands = commands;
        }

        /// <inheritdoc/>
        public IExecuteAction AddCommandAtHead(BluetoothCommand command)
        {
            // Appending puts the command at the head because the end of the list is the front: [B,
            // A] plus C gives [B, A, C], with C first.
            Commands.Add(command);
            return this;
        }

        /// <inheritdoc/>
        public IList<BluetoothCommand> Commands
        {
            get { return commands; }
        }

        /// <inheritdoc/>
        public Alternative<BluetoothCommand> FirstCommand
        {
            get
            {
                var command = commands.LastOrDefault();
                if (command != null)
                {
                    return Alternative.Some(command);
                }

                return Alternative.None<BluetoothCommand>();
            }
        }

        /// <summary>
        /// Enumerable.Reverse yields a reversed sequence without changing the stored list; for [B,
        /// A, C] this gives A, then B.
        /// </summary>
        public IEnumerable<BluetoothCommand> RemainingCommands => commands.Reverse().Skip(1);

        public bool IsEmpty
        {
            get { return commands.Count == 0; }
        }
    }
}
