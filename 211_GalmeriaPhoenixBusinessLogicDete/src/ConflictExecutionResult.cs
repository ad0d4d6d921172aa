/*
 * Collects callbacks to run after a conflict has been handled, and replays them later when asked.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public class ConflictExecutionResult
    {
        private readonly List<Action> postEvents = new();

        public void AddPostEvent(Action postEvent)
        {
            postEvents.Add(postEvent);
        }

        /// <summary>
        /// Runs the callbacks in the order they were added; an exception from one stops the rest.
        /// </summary>
        public void ExecutePostEvents()
        {
            foreach(var postEvent in postEvents)
            {
                postEvent();
            }
        }
    }
}
