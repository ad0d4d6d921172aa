/*
 * Emits one success and, as that value passes through Do, reports the start of the uninterruptible
 * process tagged "RemoteVisit". Each subscription reports again, and the step never yields an
 * error.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class NotifyUninterruptedProcessStarted(IUninterruptibleProcesses uninterruptibleProcesses)
    : INotifyUninterruptedProcessStarted
{
    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream) =>
        Observable
            .Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
            .Do(_ => uninterruptibleProcesses.NotifyProcessStarted("RemoteVisit"));
}
