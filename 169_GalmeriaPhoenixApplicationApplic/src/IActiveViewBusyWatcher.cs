/*
 * Disposable watcher with a single Start call; disposing it ends its use.
 */
using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IActiveViewBusyWatcher : IDisposable
    {
        void Start();
    }
}
