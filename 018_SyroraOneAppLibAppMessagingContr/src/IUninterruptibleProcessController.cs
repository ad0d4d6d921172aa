/*
 * Whether any process is running, as a current value and as a stream.
 */
using System;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts;

public interface IUninterruptibleProcessController
{
    bool AnyProcessRunning { get; }
    IObservable<bool> AnyProcessRunningStream { get; }
}
