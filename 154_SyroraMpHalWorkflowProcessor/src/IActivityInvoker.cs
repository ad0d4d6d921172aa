/*
 * Defines invokers that run an activity or answer HasActivity for it per session and port, in an
 * untyped form and a typed form.
 */
using Syrora.MpHal.HearingInstrumentContracts;
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.WorkflowProcessor
{
    internal interface IActivityInvoker
    {
        Type ActivityType { get; }

        Task<ActivityResult> InvokeActivityAsync(string sessionId, string port, Activity activity);

        bool HasActivity(string sessionId, string port, Activity activity);
    }

    /// <summary>
    /// The in modifier lets an invoker for a base activity type serve where one for a derived type
    /// is expected.
    /// </summary>
    internal interface IActivityInvoker<in TActivity, TResult> : IActivityInvoker where TActivity : Activity where TResult : ActivityResult
    {
        Task<TResult> InvokeActivityAsync(string sessionId, string port, TActivity activity);

        bool HasActivity(string sessionId, string port, TActivity activity);
    }
}
