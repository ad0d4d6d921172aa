/*
 * Emits one success and, as that value passes through Do, reports the end of the uninterruptible
 * process tagged "RemoteVisit". The report repeats on every subscription, and the step never
 * yields an error.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class NotifyUninterruptedProcessEnded(IUninterruptibleProcesses uninterruptibleProcesses)
    : INotifyUninterruptedProcessEnded
{
    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream) =>
        Observable
            .Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
            .Do(_ => uninterruptibleProcesses.NotifyProcessEnded("RemoteVisit"));
}
