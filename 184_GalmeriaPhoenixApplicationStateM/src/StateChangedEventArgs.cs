/*
 * Carries the new current state and the user flow to CurrentStateChanged handlers.
 */
using System;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    class StateChangedEventArgs : EventArgs
    {
        internal string[] UserFlow { get; set; }

        internal string CurrentState { get; set; }
    }
}
