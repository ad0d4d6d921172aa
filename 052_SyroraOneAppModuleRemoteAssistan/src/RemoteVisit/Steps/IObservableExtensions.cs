/*
 * Lifts the per-value operations of OperationResult onto streams of results, so a chain of steps
 * passes errors along untouched while only successes reach the next mapper. The Map and Match
 * variants apply a plain function to each item with Select, giving one output per input. The Flat
 * variants use SelectMany, so the mapper returns a whole stream whose items are merged into the
 * output. The Do variants run an action for one side and forward each item unchanged.
 */
using System;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal static class IObservableExtensions
{
    public static IObservable<OperationResult<TError, TReturn>> MapSuccess<TError, TSuccess, TReturn>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Func<TSuccess, OperationResult<TError, TReturn>> mapper) =>
        source.Select(either => either.MapSuccess(mapper));

    /// <summary>
    /// An error item skips the mapper and becomes a one-item stream carrying the same error under
    /// the new success type, so the mapper's stream is never created or subscribed for it.
    /// </summary>
    public static IObservable<OperationResult<TError, TReturn>> FlatMapSuccess<TError, TSuccess, TReturn>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Func<TSuccess, IObservable<OperationResult<TError, TReturn>>> mapper) =>
        source.SelectMany(either => either.Match(
            mapper,
            error => Observable.Return(OperationResult<TError, TReturn>.Error(error))));

    public static IObservable<OperationResult<TReturn, TSuccess>> MapError<TError, TSuccess, TReturn>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Func<TError, OperationResult<TReturn, TSuccess>> binder) =>
        source.Select(either => either.MapError(binder));

    /// <summary>
    /// The mirror of FlatMapSuccess: a success is rewrapped as a one-item stream, and only errors
    /// call the mapper, whose items are merged in.
    /// </summary>
    public static IObservable<OperationResult<TReturn, TSuccess>> FlatMapError<TError, TSuccess, TReturn>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Func<TError, IObservable<OperationResult<TReturn, TSuccess>>> mapper) =>
        source.SelectMany(either => either.Match(
            result => Observable.Return(OperationResult<TReturn, TSuccess>.Success(result)),
            error => mapper(error)));

    public static IObservable<OperationResult<TError, TSuccess>> DoOnSuccess<TError, TSuccess>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Action<TSuccess> action) =>
        source.Do(x => x.DoOnSuccess(action));

    public static IObservable<OperationResult<TError, TSuccess>> DoOnError<TError, TSuccess>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Action<TError> action) =>
        source.Do(x => x.DoOnError(action));

    public static IObservable<TReturn> Match<TError, TSuccess, TReturn>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Func<TSuccess, TReturn> successMatch,
        Func<TError, TReturn> errorMatch) =>
        source.Select(either => either.Match(successMatch, errorMatch));

    public static IObservable<TReturn> FlatMatch<TError, TSuccess, TReturn>(
        this IObservable<OperationResult<TError, TSuccess>> source,
        Func<TSuccess, IObservable<TReturn>> successMatch,
        Func<TError, IObservable<TReturn>> errorMatch) =>
        source.SelectMany(either => either.Match(successMatch, errorMatch));
}
