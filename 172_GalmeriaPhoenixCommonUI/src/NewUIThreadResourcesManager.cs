/*
 * Keeps resource dictionaries for popups that run on their own UI threads, keyed by managed thread
 * id in a concurrent dictionary, so any thread can store, read or remove entries. Store and remove
 * only log when they fail, but a lookup for an id that was never stored throws. A thread's
 * dictionary therefore has to be stored before anything reads it.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    using Composition;

    [Export(typeof(INewUIThreadResourcesManager), IsSingleton = true)]
    internal class NewUIThreadResourcesManager : INewUIThreadResourcesManager
    {
        private readonly ConcurrentDictionary<int, ResourceDictionary> newUiThreadsResourcesPerThreadId = new ConcurrentDictionary<int, ResourceDictionary>();

        public void StoreResourcesForNewUIThread(int newUiThreadId, ResourceDictionary resources)
        {
            // TryAdd keeps the first dictionary stored for an id, so a second store for the same
            // id is logged and ignored.
            if (!this.newUiThreadsResourcesPerThreadId.TryAdd(newUiThreadId, resources))
            {
                this.Logger().Error($"Storing resources for newUiThread with id: {newUiThreadId} failed.");
            }
        }

        public ResourceDictionary GetResourcesForNewUIThread(int newUiThreadId)
        {
            ResourceDictionary resources = null;
            if (!this.newUiThreadsResourcesPerThreadId.TryGetValue(newUiThreadId, out resources))
            {
                string nl = Environment.NewLine;
                throw new InvalidOperationException(
                    $"Resources was not found for thread with id: {newUiThreadId} within {nameof(INewUIThreadResourcesManager)}." +
                     nl +
                     "Each NewUIThread should store its resource dictionary by calling INewUIThreadResourcesManager.StoreResourcesForNewUIThread method");
            }

            return resources;
        }

        public void RemoveResourcesForNewUIThread(int newUiThreadId)
        {
            ResourceDictionary _;
            // Removing an id that was never stored, or removing it twice, is logged rather than
            // thrown.
            if (!this.newUiThreadsResourcesPerThreadId.TryRemove(newUiThreadId, out _))
            {
                this.Logger().Error($"Removing resources for newUiThread with id: {newUiThreadId} failed.");
            }
        }
    }
}
