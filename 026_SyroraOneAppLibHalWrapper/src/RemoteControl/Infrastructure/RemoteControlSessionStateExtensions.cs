/*
 * Extension methods on ISessionState that run a caller-supplied async operation against the
 * session's activated hearing instruments, passing it the session id and each instrument. Each
 * method takes an instrument set from the session and may narrow it, either with a predicate or to
 * instruments whose activated status exposes a named UTL service. It then hands the per-instrument
 * operations to ForEachParallelAsync and returns that task or result array. The private
 * TryGetActivatedStatus helper feeds the service lookups.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public static class RemoteControlSessionStateExtensions
{
    public static Task ExecuteParallelOnActivatedAsync(this ISessionState sessionState,
        Func<string, IHearingInstrument, Task> operation)
    {
        // SessionId is read inside the lambda, so it is fetched from the session state once per
        // instrument, at the moment the operation is invoked.
        return sessionState.GetActivatedInstruments().ForEachParallelAsync(hi => operation(sessionState.SessionId, hi));
    }

    public static Task<T[]> ExecuteParallelOnActivatedAsync<T>(this ISessionState sessionState,
        Func<string, IHearingInstrument, Task<T>> operation)
    {
        return sessionState.GetActivatedInstruments()
            .ForEachParallelAsync(hi => operation(sessionState.SessionId, hi));
    }

    public static Task<T[]> ExecuteParallelOnActivatedAsync<T>(this ISessionState sessionState,
        Func<string, IHearingInstrument, Task<T>> operation, Predicate<IHearingInstrument> predicate)
    {
        // predicate.Invoke turns the Predicate into the Func that Where needs. Rejected
        // instruments are never passed to the operation and add no entry to the result array.
        return sessionState.GetActivatedInstruments().Where(predicate.Invoke)
            .ForEachParallelAsync(hi => operation(sessionState.SessionId, hi));
    }

    public static Task ExecuteParallelOnActivatedUtlAsync(this ISessionState sessionState, string serviceName,
        Func<string, IHearingInstrument, Hal.Session.Contracts.UtlServices.UtlService, Task> operation)
    {
        // Pairs whose service lookup gives null are dropped, so the operation only ever receives a
        // non-null service; that is why the null-forgiving operator is used below.
        return sessionState.GetActivatedInstruments()
            .Select(hi => (hi, service: sessionState.TryGetActivatedStatus(hi).GetService(serviceName)))
            .Where(data => data.service != null)
            .ForEachParallelAsync(data => operation(sessionState.SessionId, data.hi, data.service!));
    }

    public static Task ExecuteParallelOnExactlyActivatedUtlAsync(this ISessionState sessionState, string serviceName,
        Func<string, IHearingInstrument, Hal.Session.Contracts.UtlServices.UtlService, Task> operation)
    {
        // Same as the non-generic UTL variant above, but it starts from
        // GetActivatedNotInChargerInstruments rather than from all activated instruments.
        return sessionState.GetActivatedNotInChargerInstruments()
            .Select(hi => (hi, service: sessionState.TryGetActivatedStatus(hi).GetService(serviceName)))
            .Where(data => data.service != null)
            .ForEachParallelAsync(data => operation(sessionState.SessionId, data.hi, data.service!));
    }
    
    public static Task<T[]> ExecuteParallelOnActivatedUtlAsync<T>(this ISessionState sessionState, string serviceName,
        Func<string, IHearingInstrument, Hal.Session.Contracts.UtlServices.UtlService, Task<T>> operation)
    {
        // The result array has one entry per instrument that has the service, not one per
        // activated instrument. For example, two activated instruments with only one exposing
        // serviceName yield a single result.
        return sessionState.GetActivatedInstruments()
            .Select(hi => (hi, service: sessionState.TryGetActivatedStatus(hi).GetService(serviceName)))
            .Where(data => data.service != null)
            .ForEachParallelAsync(data => operation(sessionState.SessionId, data.hi, data.service!));
    }

    public static Task<T[]> ExecuteParallelOnActivatedAndNotInChargerUtlAsync<T>(this ISessionState sessionState,
        string serviceName, Func<string, IHearingInstrument, Hal.Session.Contracts.UtlServices.UtlService, Task<T>> operation)
    {
        return sessionState.GetActivatedNotInChargerInstruments()
            .Select(hi => (hi, service: sessionState.TryGetActivatedStatus(hi).GetService(serviceName)))
            .Where(data => data.service != null)
            .ForEachParallelAsync(data => operation(sessionState.SessionId, data.hi, data.service!));
    }

    private static Hal.Session.Contracts.SessionState.HiStatus.ActivatedStatus? TryGetActivatedStatus(
        this ISessionState sessionState, IHearingInstrument hearingInstrument)
    {
        // The as-cast gives null for any status that is not an ActivatedStatus instead of
        // throwing.
        return sessionState.GetStatusForHi(hearingInstrument) as Hal.Session.Contracts.SessionState.HiStatus.ActivatedStatus;
    }
}
