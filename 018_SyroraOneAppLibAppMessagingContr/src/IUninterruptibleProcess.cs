/*
 * A process that reports through an observable whether it is running.
 */
using System;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts;

public interface IUninterruptibleProcess
{
    IObservable<bool> IsRunning { get; }
}
