/*
 * Runs activities for a session and port. Each activity kind has its own execute method, while
 * ExecuteActivitiesAsync takes a mixed sequence and returns results through the ActivityResult
 * base type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.WorkflowProcessor
{
    public interface IWorkflowProcessor : IDisposable
    {
        bool HasActivity(string sessionId, string port, Activity activity);
        Task<ActionActivityResult> ExecuteActionActivityAsync(string sessionId, string port, ActionActivity actionActivity);
        Task<ChipActivityResult> ExecuteChipActivityAsync(string sessionId, string port, ChipActivity chipActivity);
        /// <summary>
        /// Unlike the action and chip methods, effects execution returns no result object.
        /// </summary>
        Task ExecuteEffectsActivityAsync(string sessionId, string port, EffectsActivity effectsActivity);

        Task<IReadOnlyCollection<ActivityResult>> ExecuteActivitiesAsync(string sessionId, string port, IEnumerable<Activity> activities);
    }
}
