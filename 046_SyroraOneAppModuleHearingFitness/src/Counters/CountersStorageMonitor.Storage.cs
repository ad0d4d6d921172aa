using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters
{
    internal sealed partial class CountersStorageMonitor
    {
        /// <summary>
        /// Inserts the new counters, replaces the updated ones, notes the synchronization and tells the
        /// stored-counters subscribers what was written.
        /// </summary>
        private async Task WriteToStorage(IEnumerable<Counter> newCounters, IEnumerable<Counter> updatedCounters)
        {
            var written = new List<Counter>();
            foreach (var counter in newCounters)
            {
                written.Add(await counterRepository.InsertAsync(counter));
            }

            foreach (var counter in updatedCounters)
            {
                written.Add(await counterRepository.PutAsync(counter));
            }

            synchronizationDateProvider.SetValue();
            counterStorageTracker.OnNext(written);
        }
    }
}
