/*
 * Contract for a disposable state machine engine: load a definition from text or XML, start and
 * stop it, request state changes, and watch status changes through an event.
 */
using System;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    public interface IApplicationStateMachineEngine : IDisposable
    {
        StateMachineStatus Status { get; }
        string CurrentStateId { get; }
        bool IsCurrentStatePopup { get; }
        void Initialize(string stateMachineDefinition);
        void Initialize(XElement stateMachineDefinition);
        void Start();
        void Stop();
        void RequestEnterState(string targetStateId);
        void RequestLeavePopupState();
        event EventHandler<StatusChangedEventArgs> StatusChanged;
    }
}
