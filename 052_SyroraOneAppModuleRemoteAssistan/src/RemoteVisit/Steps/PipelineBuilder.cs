/*
 * Starts a pipeline from a Unit seed. The second overload adds a semaphore that the built pipeline
 * waits on for each subscription.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal static class PipelineBuilder
{
    public static PipelineBuilder<Unit> Create(IObservable<Unit> disposeStream) =>
        new(Unit.Default, disposeStream);

    public static PipelineBuilder<Unit> Create(SemaphoreSlim semaphore, IObservable<Unit> disposeStream) =>
        new(semaphore, Unit.Default, disposeStream);
}
