/*
 * Declares session steps that build observables of SessionError-or-result outcomes from a disposal
 * signal stream; the two-parameter variant instead returns a function that takes the input.
 */
using System;
using System.Reactive;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal interface ISessionStep<in TInput, TResult>
{
    Func<TInput, IObservable<OperationResult<SessionError, TResult>>> CreateObservable(
        IObservable<Unit> disposeStream);
}

internal interface ISessionStep<TResult>
{
    IObservable<OperationResult<SessionError, TResult>> CreateObservable(IObservable<Unit> disposeStream);
}
