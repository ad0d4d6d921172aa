/*
 * Event data for StatusChanged that carries one engine status, fixed when the object is
 * constructed.
 */
using System;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(StateMachineStatus status)
        {
            this.Status = status;
        }

        public StateMachineStatus Status { get; }
    }
}
