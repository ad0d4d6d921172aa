/*
 * Wraps an Action as an ILightTask that runs at most once: Execute invokes the action if one is
 * still held, then drops it so later calls do nothing.
 */
using System;
using System.Collections.Concurrent;
// using Galmeria.Phoenix.Application.ApplicationCoreInterface;
// using Galmeria.Phoenix.Application.StateMachineEngineInterface;
// using Galmeria.Phoenix.ApplicationService.LoggingServiceInterface;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    class SimpleTask : ILightTask
    {
        private Action action;

        public SimpleTask(Action action)
        {
            this.action = action;
        }

        public void Execute()
        {
            if (this.action != null)
            {
                this.action();
                // The action is cleared only after it returns, so if it throws, the field stays
                // set and a later Execute runs it again.
                this.action = null;
            }
        }
    }
}
