/*
 * Defines the remote-visit-in-progress message and its source. The visit flow drives the source
 * through the invoker interface to show or clear the message. Enabling emits a message and
 * disabling emits null, so subscribers can show and remove a banner-style notice.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages;

public sealed class RemoteVisitInProgressMessage : AppMessage
{
    public override AppMessageId Id => AppMessageId.RemoteVisitInProgress;

    protected override IEnumerable<object> EqualityComponents => DefaultEqualityComponents;
}

internal sealed class RemoteVisitInProgressMessageSource : IAppMessageSource<RemoteVisitInProgressMessage>, IRemoteVisitInProgressMessageInvoker
{
    /// <summary>
    /// Plain Subject with no replay, so an observer that subscribes after MarkVisitModuleAsEnabled
    /// sees nothing until the next call.
    /// </summary>
    private readonly ISubject<bool> _visitModuleEnabledSubject = new Subject<bool>();

    public IDisposable Subscribe(IObserver<RemoteVisitInProgressMessage> observer)
    {
        // Each subscriber gets its own chain. Calling MarkVisitModuleAsDisabled twice yields one
        // null, because DistinctUntilChanged drops the repeat.
        return _visitModuleEnabledSubject.Select(x => x ? new RemoteVisitInProgressMessage() : null)
                                 .DistinctUntilChanged()
                                 .Subscribe(observer);
    }

    public void MarkVisitModuleAsEnabled()
    {
        _visitModuleEnabledSubject.OnNext(true);
    }

    public void MarkVisitModuleAsDisabled()
    {
        _visitModuleEnabledSubject.OnNext(false);
    }
}
