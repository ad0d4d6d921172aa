/*
 * Starts every handler of an async event together and returns a task that completes when all of
 * them finish; a null delegate returns a completed task.
 */
namespace Syrora.MpHal.MfDServiceManager.MfdServiceState;

public static class InvokeAsyncEventExtension
{
    public static Task InvokeAsync<TArgs>(this Func<object, TArgs, Task>? function, object sender, TArgs e)
    {
        if (function != null)
        {
            return Task.WhenAll(function.GetInvocationList()
                .Cast<Func<object, TArgs, Task>>()
                .Select(handler => handler(sender, e)));
        }

        return Task.CompletedTask;
    }
}
