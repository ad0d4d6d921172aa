/*
 * Implements ICommand for moving the state machine. Execute asks the engine either to leave the
 * current popup or to enter TargetStateId. Whether the command can run combines two flags kept
 * under one lock, Available and Executable, with a non-null StateMachine. Changing either flag
 * raises CanExecuteChanged so bound UI can query CanExecute again. The remaining properties are
 * plain values filled in by whoever creates the command.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    class StateTransitionCommand : IStateTransitionCommand
    {
        public IApplicationStateMachineEngine StateMachine { get; set; }

        /// <summary>
        /// Starts with an empty handler so raising the event needs no null check. Handlers run on
        /// the thread that changed a flag, and while that thread still holds lockObject.
        /// </summary>
        public event EventHandler CanExecuteChanged = (sender, args) => { };

        private bool available;
        private bool executable;

        /// <summary>
        /// Guards the two flag fields. StateMachine and the other properties are not accessed under
        /// it, apart from the reads in CanExecute and IsAvailable.
        /// </summary>
        private readonly object lockObject = new object();

        public StateTransitionCommand()
        {
            StateMachine = null;
            Available = false;
            Executable = false;
            TargetStateId = string.Empty;
            Id = string.Empty;
            TargetStateFullName = string.Empty;
            IsLeavePopup = false;
        }

        /// <summary>
        /// Does not check CanExecute first, so StateMachine must be set before this is called.
        /// </summary>
        public void Execute(object parameter)
        {
            if (IsLeavePopup)
            {
                StateMachine.RequestLeavePopupState();
            }
            else
            {
                StateMachine.RequestEnterState(TargetStateId);
            }
        }

        public bool CanExecute(object parameter)
        {
            // Monitor locks are re-entrant, so the Available and Executable getters can take the
            // same lock again here.
            lock (lockObject)
            {
                return Available && Executable && StateMachine != null;
            }
        }

        public string Id { get; set; }

        /// <summary>
        /// Ignores Executable: with Available true and Executable false, this returns true while
        /// CanExecute returns false.
        /// </summary>
        public bool IsAvailable()
        {
            lock (lockObject)
            {
                return Available && StateMachine != null;
            }
        }

        public string TargetStateId { get; set; }
        public string TargetStateFullName { get; set; }

        public bool IsLeavePopup { get; set; }

        public bool Available
        {
            get
            {
                lock (lockObject)
                {
                    return available;
                }
            }
            set
            {
                lock (lockObject)
                {
                    if (available != value)
                    {
                        available = value;
                        OnCanExecuteChanged();
                    }
                }
            }
        }
        public bool Executable
        {
            get
            {
                lock (lockObject)
                {
                    return executable;
                }
            }
            set
            {
                lock (lockObject)
                {
                    if (executable != value)
                    {
                        executable = value;
                        OnCanExecuteChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the fields directly so that changing both flags raises one event rather than two.
        /// </summary>
        public void SetGuards(bool isAvailable, bool isExecutable)
        {
            lock (lockObject)
            {
                var changed = false;
                if (isAvailable != available)
                {
                    changed = true;
                    available = isAvailable;
                }
                if (isExecutable != executable)
                {
                    changed = true;
                    executable = isExecutable;
                }
                if (changed) OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Raises the event even when nothing changed, and without taking the lock.
        /// </summary>
        public void ForceCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        private void OnCanExecuteChanged()
        {
            CanExecuteChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Empty unless the creator sets TargetStateFullName.
        /// </summary>
        public override string ToString() => TargetStateFullName;
    }
}
