/*
 * Declares internal engine contracts: a disposable core engine that adds status, trigger, parent
 * and refresh operations and a state-changed event; a transition command with separate
 * availability and executability flags; and a minimal task type.
 */
using System;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    interface IApplicationStateMachineEngineCore : IApplicationStateMachineEngine, IDisposable
    {
        void OnApplicationStatusChanged(ApplicationStatus appStatus);

        event System.EventHandler<StateChangedEventArgs> CurrentStateChanged;

        void RequestTrigger(string triggerName);

        void SetParent(IApplicationStateMachineEngine parent);

        void RefreshStateMachine(string conditionId = null);
    }

    interface IStateTransitionCommand : IPhoenixCommand, ICommand
    {
        string TargetStateId { get; }

        bool Available { get; set; }

        bool Executable { get; set; }

        /// <summary>
        /// In StateTransitionCommand this updates both flags and raises CanExecuteChanged at most
        /// once.
        /// </summary>
        void SetGuards(bool isAvailable, bool isExecutable);

        void ForceCanExecuteChanged();
    }

    /// <summary>
    /// The unit of work that TaskQueue runs on its worker thread.
    /// </summary>
    interface ILightTask
    {
        void Execute();
    }
}
