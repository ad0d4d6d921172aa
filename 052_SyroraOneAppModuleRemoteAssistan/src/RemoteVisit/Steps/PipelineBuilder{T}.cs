/*
 * Composes session steps into one observable of OperationResult. Each step is subscribed only
 * after the previous one succeeds, and an error skips the remaining steps. Every builder call
 * returns a new builder over an extended stream but hands on the same error-handler list, dispose
 * stream and semaphore, so cleanups registered anywhere in the chain land in one shared list.
 * Build turns exceptions into SessionError.Unknown, runs the registered cleanups when an error
 * arrives, optionally serialises subscriptions through the semaphore, and stops when the dispose
 * stream emits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal sealed class PipelineBuilder<T>
{
    private readonly IObservable<OperationResult<SessionError, T>> _stream;
    private readonly IList<IObservable<OperationResult<SessionError, Unit>>> _errorHandlers;
    private readonly IObservable<Unit> _disposeStream;
    /// <summary>
    /// This field is not readonly because the private constructor leaves it null and each derived
    /// builder copies it in with an object initializer. Dropping that initializer would silently
    /// remove the lock.
    /// </summary>
    private SemaphoreSlim? _semaphore;

    public PipelineBuilder(
        T seedValue,
        IObservable<Unit> disposeStream)
    {
        _errorHandlers = new List<IObservable<OperationResult<SessionError, Unit>>>();
        _stream = Observable.Return(OperationResult<SessionError, T>.Success(seedValue));
        _disposeStream = disposeStream;
    }

    public PipelineBuilder(
        SemaphoreSlim semaphore,
        T seedValue,
        IObservable<Unit> disposeStream)
    {
        _errorHandlers = new List<IObservable<OperationResult<SessionError, Unit>>>();
        // The semaphore is held from the moment the wait succeeds until the built pipeline's
        // subscription ends, because Build releases it on completion, on error or on disposal.
        // Each subscription waits afresh.
        _stream = Observable.Return(OperationResult<SessionError, T>.Success(seedValue));
        _semaphore = semaphore;
        _disposeStream = disposeStream;
    }

    private PipelineBuilder(
        IObservable<OperationResult<SessionError, T>> stream,
        IList<IObservable<OperationResult<SessionError, Unit>>> errorHandlers,
        IObservable<Unit> disposeStream)
    {
        _stream = stream;
        _errorHandlers = errorHandlers;
        _disposeStream = disposeStream;
    }

    public PipelineBuilder<TOut> MapSuccess<TOut>(Func<T, TOut> mapper)
    {
        var stream = _stream
            .MapSuccess(x => OperationResult<SessionError, TOut>.Success(mapper(x)));

        return new PipelineBuilder<TOut>(stream, _errorHandlers, _disposeStream) { _semaphore = _semaphore };
    }

    public PipelineBuilder<TOut> AddStep<TOut>(
        ISessionStep<TOut> step,
        ISessionStep<Unit>? cleanupStep = null,
        Action<TOut>? onSuccess = null)
    {
        // The step's observable is created now, while the chain is being built, but it is
        // subscribed only once the previous stream yields a success.
        var stepStream = step.CreateObservable(_disposeStream);

        IObservable<OperationResult<SessionError, TOut>> stream = _stream
            .FlatMapSuccess(_ => stepStream);

        if (onSuccess != null)
        {
            stream = stream
                .DoOnSuccess(onSuccess);
        }

        if (cleanupStep != null)
        {
            // The cleanup is registered whether or not this step ever runs, and it is subscribed
            // only if Build sees an error.
            _errorHandlers.Add(cleanupStep.CreateObservable(_disposeStream));
        }

        return new PipelineBuilder<TOut>(stream, _errorHandlers, _disposeStream) { _semaphore = _semaphore };
    }

    public PipelineBuilder<TOut> AddStep<TIn, TOut>(
        ISessionStep<TIn, TOut> step,
        Func<TIn> parameterProvider,
        ISessionStep<Unit>? cleanupStep = null,
        Action<TOut>? onSuccess = null)
    {
        var stepStream = step.CreateObservable(_disposeStream);

        IObservable<OperationResult<SessionError, TOut>> stream = _stream
            .FlatMapSuccess(_ => stepStream(parameterProvider()));

        if (onSuccess != null)
        {
            stream = stream
                .DoOnSuccess(onSuccess);
        }

        if (cleanupStep != null)
        {
            _errorHandlers.Add(cleanupStep.CreateObservable(_disposeStream));
        }

        return new PipelineBuilder<TOut>(stream, _errorHandlers, _disposeStream) { _semaphore = _semaphore };
    }

    public PipelineBuilder<TOut> AddStep<TInStep, TOut, TInCleanupStep>(
        ISessionStep<TInStep, TOut> step,
        Func<TInStep> parameterProvider,
        ISessionStep<TInCleanupStep, Unit> cleanupStep,
        Func<TInCleanupStep> cleanupParameterProvider,
        Action<TOut>? onSuccess = null)
    {
        var stepStream = step.CreateObservable(_disposeStream);

        IObservable<OperationResult<SessionError, TOut>> stream = _stream
            .FlatMapSuccess(_ => stepStream(parameterProvider()));

        if (onSuccess != null)
        {
            stream = stream
                .DoOnSuccess(onSuccess);
        }

        // Unlike the step's own parameter, the cleanup parameter is read here, once, when AddStep
        // is called.
        var cleanup = cleanupStep.CreateObservable(_disposeStream)(cleanupParameterProvider());

        _errorHandlers.Add(cleanup);

        return new PipelineBuilder<TOut>(stream, _errorHandlers, _disposeStream) { _semaphore = _semaphore };
    }

    public PipelineBuilder<TOut> AddParallelPipelines<TOut>(
        params PipelineBuilder<TOut>[] subPipelineBuilders)
    {
        // Each sub-pipeline is built with its own error handling, and its cleanups join this list
        // only when it delivers a success.
        var substreams = subPipelineBuilders
            .Select(b => b
                .Build()
                .DoOnSuccess(x => _errorHandlers.AddRange(b._errorHandlers)));

        // FirstAsync keeps whichever sub-pipeline result arrives first, success or error, and
        // unsubscribes the rest.
        IObservable<OperationResult<SessionError, TOut>> stream = _stream
            .FlatMapSuccess(_ => Observable
                .Merge(substreams))
            .FirstAsync();

        return new PipelineBuilder<TOut>(stream, _errorHandlers, _disposeStream) { _semaphore = _semaphore };
    }

    public PipelineBuilder<T> IgnoreSuccess()
    {
        // Successes are dropped and only errors pass, so the stream can complete without a value.
        var stream = _stream.Where(x => x.Match(_ => false, _ => true));

        return new PipelineBuilder<T>(stream, _errorHandlers, _disposeStream) { _semaphore = _semaphore };
    }

    public IObservable<OperationResult<SessionError, T>> Build()
    {
        // Handlers are chained with Select and Switch, so each is subscribed in registration order
        // when the one before it emits; a handler that emits nothing stops those after it. The
        // original error is then re-emitted, so the result stays an error even when cleanup
        // succeeds. With no handlers, the error passes straight through.
        IObservable<OperationResult<SessionError, T>> pipeline = _stream
            .Catch(Observable.Return(OperationResult<SessionError, T>.Error(SessionError.Unknown)))
            .FlatMapError(error =>
                _errorHandlers
                .Aggregate(
                    Observable.Return(OperationResult<SessionError, Unit>.Error(error)),
                    (acc, next) => acc.Select(_ => next)
                    .Switch())
                .Select(_ => OperationResult<SessionError, T>.Error(error)));

        if (_semaphore != null)
        {
            var semaphore = _semaphore;
            var guarded = pipeline;
            // WaitAsync gets the subscription's token, so unsubscribing while waiting cancels the
            // wait. Finally releases only after a successful wait.
            pipeline = Observable
                .FromAsync(ct => semaphore.WaitAsync(ct))
                .SelectMany(_ => guarded.Finally(() => semaphore.Release()));
        }

        // TakeUntil sits outermost, so a dispose signal also unsubscribes the semaphore wrapper
        // and triggers its release.
        return pipeline.TakeUntil(_disposeStream);
    }
}
