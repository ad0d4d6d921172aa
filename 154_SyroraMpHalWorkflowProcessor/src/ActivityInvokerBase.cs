/*
 * Connects the non-generic IActivityInvoker to the typed overrides by casting Activity to
 * TActivity, so an activity of the wrong type throws InvalidCastException. ActivityType exposes
 * TActivity so the matching type can be checked first.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.WorkflowProcessor;

internal abstract class ActivityInvokerBase<TActivity, TResult> : IActivityInvoker<TActivity, TResult>, IActivityInvoker
    where TActivity : Activity
    where TResult : ActivityResult
{
    public abstract Task<TResult> InvokeActivityAsync(string sessionId, string port, TActivity activity);

    public abstract bool HasActivity(string sessionId, string port, TActivity activity);

    public async Task<ActivityResult> InvokeActivityAsync(string sessionId, string port, Activity activity)
    {
        // The typed result is awaited and returned as its ActivityResult base type.
        TResult result = await this.InvokeActivityAsync(sessionId, port, (TActivity)activity).ConfigureAwait(false);

        return result;
    }

    public bool HasActivity(string sessionId, string port, Activity activity) => this.HasActivity(sessionId, port, (TActivity)activity);

    public Type ActivityType { get; } = typeof(TActivity);
}
